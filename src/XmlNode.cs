/*
 * Holds one deserialized node: its Name, Type and Condition attributes and its child nodes, with
 * each child element name mapped to a node subclass. The Condition is turned into an
 * infix-transformed token array the first time InfixTransformedCondition is read, and that array
 * is cached.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Node")]
[XmlRootAttribute("Node")]
public class XmlNode {
    private string[] infixTransformedCondition;

    public XmlNode() {

    }

    [XmlAttribute("Name")]
    public string Name {
        get;
        set;
    }

    [XmlAttribute("Type")]
    public string Type {
        get;
        set;
    }

    [XmlIgnore]
    public string[] InfixTransformedCondition {
        // Compiled once; changing Condition after the first read leaves the cached array in place.
        get {
            if (infixTransformedCondition == null && !string.IsNullOrEmpty(Condition)) {
                Compile();
            }

            return infixTransformedCondition;
        }
        internal set {
            infixTransformedCondition = value;
        }
    }

    [XmlAttribute("Condition")]
    public string Condition {
        get;
        set;
    }

    [XmlElement(ElementName = "Node", Type = typeof(XmlNode))]
    [XmlElement(ElementName = "Transform", Type = typeof(XmlGameObjectTransformNode))]
    [XmlElement(ElementName = "Variation", Type = typeof(XmlVariationNode))]
    [XmlElement(ElementName = "Fallback", Type = typeof(XmlFallbackNode))]
    [XmlElement(ElementName = "GameObject", Type = typeof(XmlGameObjectNode))]
    [XmlElement(ElementName = "Material", Type = typeof(XmlGameObjectMaterialNode))]
    public XmlNode[] Nodes {
        get;
        set;
    }

    /// <summary>
    /// Recurses into every child, so subclasses that override this method are reached across the
    /// whole tree.
    /// </summary>
    internal virtual void OnPostDeserialize() {
        if (Nodes != null) {
            foreach (XmlNode node in Nodes) {
                node.OnPostDeserialize();
            }
        }
    }

    /// <summary>
    /// A failed transform is swallowed and an empty array is cached, so the non-null cache stops
    /// any further attempts.
    /// </summary>
    void Compile() {
        try {
            infixTransformedCondition = Interpreter.InfixTransform(Condition);
        } catch {

        } finally {
            if (infixTransformedCondition == null) {
                infixTransformedCondition = new string[0];
            }
        }
    }
}
