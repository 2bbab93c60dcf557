/*
 * Walks trees of XmlNode and skips any node whose Condition evaluates false. Each typed node goes
 * to an AddIn registered for its Type, or else to a reflected OnEnter/OnLeave method. Add-ins
 * share the current GameObject through a ref parameter, so a parent sets what its children build
 * on, and OnLeave restores it. Traverse(nodes, context) resets that state, then visits the
 * top-level nodes in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimulationObjectTraversal : XmlNodeTraversal, ISimulationObjectTraversal {
    public abstract class AddIn {
        protected AddIn() : base() {
        }

        public virtual void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal) {
        }

        public virtual void OnLeave(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal) {
        }
    }

    private GameObject gameObject;
    private InterpreterContext context;

    /// <summary>
    /// Keyed by node.Type. A Type with no entry here falls through to Reflect, with OnEnter or
    /// OnLeave prefixed to the type name.
    /// </summary>
    private Dictionary<string, AddIn> addins = new Dictionary<string, AddIn>();

    public SimulationObjectTraversal() : base() {
        addins.Add("GameObject",    new GameObjectAddIn());
        addins.Add("Material",      new GameObjectMaterialAddIn());
        addins.Add("Transform",     new GameObjectTransformAddIn());
        addins.Add("Variation",     new VariationAddIn());
    }

    public SimulationObject SimulationObject { get; set; }

    public InterpreterContext InterpreterContext {
        get { return context; }
    }

    public GameObject GameObject {
        get { return gameObject; }
    }

    /// <summary>
    /// The fresh InterpreterContext is built from SimulationObject, so that property should be set
    /// before calling Reset, or Traverse without a context.
    /// </summary>
    public override void Reset() {
        base.Reset();

        gameObject = null;
        context = new InterpreterContext(SimulationObject);
    }

    public void Reset(InterpreterContext context) {
        Reset();

        if (context != null) {
            this.context = context;
        }
    }

    /// <summary>
    /// gameObject is cleared only here, not between top-level nodes, so once a node leaves an
    /// object current, later XmlFallbackNode roots are skipped.
    /// </summary>
    public void Traverse(XmlNode[] nodes, InterpreterContext context) {
        Reset(context);

        if (nodes == null) {
            return;
        }

        for (int i = 0; i < nodes.Length; i++) {
            if (nodes[i] != null) {
                Traverse(ref nodes[i]);
            }
        }
    }

    protected override bool Evaluate(XmlNode node) {
        string[] condition = node.InfixTransformedCondition;

        if (condition != null) {
            object value = Interpreter.Execute(condition, context);

            // A numeric result also converts, with any nonzero value meaning true.
            return (bool)Convert.ChangeType(value, typeof(bool));
        }

        return false;
    }

    protected override void Traverse(ref XmlNode node) {
        if (node == null) {
            throw new ArgumentNullException();
        }

        // Ignore fallback nodes
        if (node is XmlFallbackNode && null != gameObject) {
            return;
        }

        if (!string.IsNullOrEmpty(node.Condition)) {
            if (!Evaluate(node)) {
                return;
            }
        }

        if (!string.IsNullOrEmpty(node.Type)) {
            AddIn addin;

            addins.TryGetValue(node.Type, out addin);

            if (addin != null) {
                addin.OnEnter(node, ref gameObject, this);
            } else {
                Reflect("OnEnter" + node.Type, new object[] { node });
            }

            // Children run only while an object is current, except under a fallback node, whose
            // children run even when gameObject is null.
            if ((null != gameObject) || (node is XmlFallbackNode)) {
                if (node.Nodes != null) {
                    for (int i = 0; i < node.Nodes.Length; i++) {
                        Traverse(ref node.Nodes[i]);
                    }
                }
            }

            if (addin != null) {
                addin.OnLeave(node, ref gameObject, this);
            } else {
                Reflect("OnLeave" + node.Type, new object[] { node });
            }
        } else {
            if (node.Nodes != null) {
                for (int i = 0; i < node.Nodes.Length; i++) {
                    Traverse(ref node.Nodes[i]);
                }
            }
        }
    }
}
