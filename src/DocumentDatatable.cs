using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Datatable that supports a XML document format root. 
/// </summary>
/// <typeparam name="T">Generic dictionary type.</typeparam>
public class DocumentDatatable<T> : Datatable<T> where T : IDatatableElement
{
    #region Methods (3) 

    /// <summary>
    /// Deserialize a TextAsset synchronously and then add valid elements to this datatable.
    /// </summary>
    /// <param name="xmlAsset">XML content of the element.</param>
    public override void Deserialize(UnityEngine.TextAsset xmlAsset)
    {
        var xmlDocument = new XmlDocument();
        TextReader textReader = new StringReader(xmlAsset.text);
        // Unlike the base version this method has no try block, so malformed XML throws to the
        // caller.
        xmlDocument.Load(textReader);
        this.DeserializeDocument(xmlDocument);
    }

    /// <summary>
    /// Deserializes the elements of the file specified at the path given in parameter.
    /// </summary>
    /// <param name="xmlPath">XML file path.</param>
    public override T[] Deserialize(string xmlPath)
    {
        try
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(xmlPath);
            return this.DeserializeDocument(xmlDocument);
        }
        catch (Exception exception)
        {
            Diagnostics.LogError("Datatable of type " + typeof(T).ToString() + " cannot open the file with path : " + xmlPath +
            " Exception : " + exception.ToString());
            return null;
        }
    }

    /// <summary>
    /// Deserializes the document.
    /// </summary>
    /// <param name="xmlDocument">The XML document.</param>
    /// <returns>The elements deserialized.</returns>
    private T[] DeserializeDocument(XmlDocument xmlDocument)
    {
        var xmlTypeAttributes = (XmlTypeAttribute[])typeof(T).GetCustomAttributes(typeof(XmlTypeAttribute), false);
        string xmlSerializableElementName = typeof(T).ToString();
        if (xmlTypeAttributes.Length > 0)
        {
            // The XmlType name of T, when declared, is the element name searched for; otherwise
            // the full type name is.
            xmlSerializableElementName = xmlTypeAttributes[0].TypeName;
        }
            
        List<string> xmlElementsNames;
        // Names accumulate in this table across calls, so every registered type and name is
        // searched on every document.
        if (this.XmlElementNameByType.TryGetValue(typeof(T), out xmlElementsNames))
        {
            if (!xmlElementsNames.Contains(xmlSerializableElementName))
            {
                xmlElementsNames.Add(xmlSerializableElementName);
            }
        }
        else
        {
            this.XmlElementNameByType.Add(typeof(T), new List<string> { xmlSerializableElementName });
        }

        var resultList = new List<T>();

        foreach (var xmlElementNameByTypeKeysValue in this.XmlElementNameByType)
        {
            foreach (string xmlElementName in xmlElementNameByTypeKeysValue.Value)
            {
                // "//" matches elements at any depth, including nested ones.
                XmlNodeList nodes = xmlDocument.SelectNodes("//" + xmlElementName);

                var xmlRootAttribute = new XmlRootAttribute(xmlElementName);
                var xmlSerializer = xmlSerializers.GetOrAdd(xmlElementNameByTypeKeysValue.Key.AssemblyQualifiedName + "/" + xmlElementName, key => new XmlSerializer(xmlElementNameByTypeKeysValue.Key, xmlRootAttribute));
            
                foreach (System.Xml.XmlNode node in nodes)
                {
                    var xmlNodeReader = new XmlNodeReader(node);
                    // The cast to T throws if a registered type is not assignable to T.
                    T dataElement = (T)xmlSerializer.Deserialize(xmlNodeReader);
                    xmlNodeReader.Close();
                    if (string.IsNullOrEmpty(dataElement.Name))
                    {
                        // attempt to get the name from the parent node
                        System.Xml.XmlNode parentNode = node.ParentNode;
                        // Nameless elements inherit the parent's Name attribute, so wrappers can
                        // carry the key.
                        if (parentNode != null)
                        {
                            // if the element doesn't have a name, use the parent's Name attribute as the key.
                            XmlAttribute xmlId = parentNode.Attributes["Name"];
                            if (xmlId != null)
                                dataElement.Name = xmlId.Value;
                        }
                    }

                    // The result includes elements AddElement rejected for having no name.
                    resultList.Add(dataElement);
                    this.AddElement(dataElement);
                }
            }
        }

        return resultList.ToArray();
    }
    #endregion Methods 

    #region Properties (1) 

    public Dictionary<Type, List<string>> XmlElementNameByType { get { return this.xmlElementNameByType; } }
    #endregion Properties 

    #region Fields (2) 

    private Dictionary<Type, List<string>> xmlElementNameByType = new Dictionary<Type, List<string>>();
    /// <summary>
    /// One serializer per type and element name, made once and kept: each serializer made with a
    /// root override generates an assembly that is never unloaded.
    /// </summary>
    private static ConcurrentDictionary<string, XmlSerializer> xmlSerializers = new ConcurrentDictionary<string, XmlSerializer>();
    #endregion Fields 
}
