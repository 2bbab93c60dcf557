/*
 * Builds scene objects for GameObject nodes during a SimulationObjectTraversal. OnEnter
 * instantiates the node's prefab under the current object and hands it back through the ref
 * parameter, and OnLeave restores what was current before. A stack of restore targets lets nested
 * nodes unwind in order, so every OnEnter must be matched by one OnLeave.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectAddIn : SimulationObjectTraversal.AddIn {
    private GameObject parent;
    private GameObject gameObject;
    private Stack<GameObject> previous = new Stack<GameObject>();

    public GameObjectAddIn() : base() {
    }

    public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal) {
        // The parent is kept so OnLeave can restore it; each node's is stacked, so a nested node
        // of the same kind does not overwrite it.
        parent = gameObject;

        string name = string.IsNullOrEmpty(node.Name) ? "GameObject" : traversal.InterpreterContext.Evaluate(node.Name).ToString();

        // Cleared first, so a node that is not an XmlGameObjectNode, has no Prefab, or whose path
        // loads nothing yields null.
        this.gameObject = null;

        if (node is XmlGameObjectNode) {
            XmlGameObjectNode gameObjectNode = node as XmlGameObjectNode;

            if (!string.IsNullOrEmpty(gameObjectNode.Prefab)) {
                string prefab = traversal.InterpreterContext.Evaluate(gameObjectNode.Prefab).ToString();
                UnityEngine.Object prefabObject = Resources.Load(prefab);

                if (prefabObject != null) {
                    this.gameObject = UnityEngine.Object.Instantiate(prefabObject) as GameObject;

                    if (!string.IsNullOrEmpty(node.Name)) {
                        this.gameObject.name = name;
                    }
                }
            }
        }

        if (null != this.gameObject && null != parent) {
            this.gameObject.transform.parent        = parent.transform;
            this.gameObject.transform.localPosition = Vector3.zero;
            this.gameObject.transform.localRotation = Quaternion.identity;
            this.gameObject.transform.localScale    = Vector3.one;
        }

        // Written back through ref; a null here stops the traversal from visiting this node's
        // children.
        gameObject = this.gameObject;

        // With no parent, the new object itself is pushed, so after OnLeave a top-level instance
        // stays the traversal's current object.
        previous.Push(null != parent ? parent : this.gameObject);
    }

    public override void OnLeave(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal) {
        gameObject = previous.Pop();
    }
}
