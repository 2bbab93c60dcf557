/*
 * Scales game objects from a Transform node. The node carries UniformScale, which defaults to 1.
 * On entering the node, the object's local scale is multiplied by that value, so (1,2,1) with 0.5
 * becomes (0.5,1,0.5). Every further Transform node multiplies the scale again.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlType("Transform"), XmlRoot("Transform")]
public class XmlGameObjectTransformNode : XmlNode
{
    public XmlGameObjectTransformNode()
    {
		Type = "Transform";
        UniformScale = 1f;
    }

    [XmlAttribute("UniformScale")]
    public float UniformScale { get; set; }
}

public class GameObjectTransformAddIn : SimulationObjectTraversal.AddIn
{
    public GameObjectTransformAddIn()
    {
    }

    public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
    {
        if (node is XmlGameObjectTransformNode)
        {
            XmlGameObjectTransformNode transformNode = node as XmlGameObjectTransformNode;

            gameObject.transform.localScale *= transformNode.UniformScale;
        }
    }
}
