/*
 * Node type for GameObject elements, whose Prefab attribute GameObjectAddIn evaluates and loads
 * from Resources.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("GameObject")]
[XmlRootAttribute("GameObject")]
public class XmlGameObjectNode : XmlNode {
    public XmlGameObjectNode() {
        this.Type = "GameObject";
        this.Prefab = null;
    }

    [XmlAttribute("Prefab")]
    public string Prefab {
        get;
        set;
    }
}
