using System;
using System.Xml;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// XmlDocument extensions.
/// </summary>
public static class XmlDocumentExtension
{
    /// <summary>
    /// Creates the node from XPath.
    /// </summary>
    /// <param name="xmlDocument">XML document.</param>
    /// <param name="xpath">XPath string.</param>
    public static System.Xml.XmlNode CreateNodeFromXPath(this XmlDocument xmlDocument, string xpath)
    {
        // Each match is one step of the path: group 1 is an element name, groups 3 and 4 an
        // optional [@attr='value'] filter, group 5 a trailing /@attr step.
        var regex = new Regex(MatchNodeExpression);
        Match match = regex.Match(xpath);

        // We use the DocumentElement because we don't want to redo the root (eg: /Datatable)
        System.Xml.XmlNode parent = xmlDocument.DocumentElement;

        var calculatedXPath = new StringBuilder();

        while (match.Success)
        {
            string currentXPathSelection = match.Groups[0].Value;
            string currentNodeName = match.Groups[1].Value;
            string currentAttributeName = match.Groups[3].Value;
            string currentAttributeValue = match.Groups[4].Value;
            string currentAttributeChange = match.Groups[5].Value;

            // The path is rebuilt cumulatively so every lookup selects from the document root, not
            // from the parent.
            calculatedXPath.Append(currentXPathSelection);

            string expression = calculatedXPath.ToString();

            System.Xml.XmlNode childNode = xmlDocument.SelectSingleNode(expression);

            // If the child doesn't exist...
            if (null == childNode)
            {
                // ... change the attribute with an empty value and do nothing else ...
                if (!string.IsNullOrEmpty(currentAttributeChange))
                {
                    var parentElement = (XmlElement)parent;
                    // A missing attribute step is created with an empty value on the current
                    // parent and then reselected, so the attribute node is returned.
                    parentElement.SetAttribute(currentAttributeChange, string.Empty);
                    childNode = xmlDocument.SelectSingleNode(expression);
                }
                // ... or create a new element with the appropriate starting value if any.
                else if (!string.IsNullOrEmpty(currentNodeName))
                {
                    XmlElement element = xmlDocument.CreateElement(currentNodeName);
                    if (!string.IsNullOrEmpty(currentAttributeName))
                    {
                        // The filter attribute is set on creation so the cumulative path will find
                        // this element on later lookups.
                        element.SetAttribute(currentAttributeName, currentAttributeValue);
                    }

                    parent.AppendChild(element);

                    childNode = element;
                }
                else
                {
                    // Reached only when the regex matched with neither a node name nor an
                    // attribute name.
                    throw new FormatException("The given xpath is not supported: \"" + expression + "\".");
                }
            }

            parent = childNode;
            match = match.NextMatch();
        }

        // Returns the document element itself when the path has no matching steps.
        return parent;
    }

    /// <summary>
    /// Only simple name steps, a single equality attribute filter and a final attribute step are
    /// understood; other XPath syntax is skipped by the regex matcher.
    /// </summary>
    private const string MatchNodeExpression = @"/+([\w]+)(\[@([\w]+)='([^']*)'\])?|/@([\w]+)";
}
