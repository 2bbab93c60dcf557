using System;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

public abstract class XmlNodeTraversal
{
    public virtual void Reset()
    {
    }

    /// <summary>
    /// Initiates the traversal.
    /// </summary>
    /// <param name="node">Root node.</param>
    public void Traverse(XmlNode node)
    {
        // Reset runs before the null check, so even an empty call clears state.
        Reset();

        if (null == node)
        {
            return;
        }

        Traverse(ref node);
    }

    /// <summary>
    /// Initiates the traversal.
    /// </summary>
    /// <param name="nodes">Array of nodes.</param>
    public void Traverse(XmlNode[] nodes)
    {
        Reset();

        if (null == nodes)
        {
            return;
        }

        for (int i = 0; i < nodes.Length; ++i)
        {
            if (null != nodes[i])
            {
                Traverse(ref nodes[i]);
            }
        }
    }

    /// <summary>
    /// Determines if <paramref name="node"/> should be processed.
    /// </summary>
    /// <param name="node">The node to evaluate.</param>
    protected virtual bool Evaluate(XmlNode node)
    {
        return true;
    }

    /// <summary>
    /// Reflects on custom method.
    /// </summary>
    /// <param name="method">The method to invoke.</param>
    /// <param name="parameters">An array of parameters.</param>
    /// <remarks>
    /// This methods uses default flags BindingFlags.Instance | BindingFlags.Public |
    /// BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.IgnoreCase. If you need to modify it
    /// override <see cref="XmlNodeTraversal.Reflect(string, System.Reflection.BindingFlags, object[])" />.
    /// </remarks>
    protected virtual void Reflect(string method, params object[] parameters)
    {
        BindingFlags flags = new BindingFlags();

        flags |= BindingFlags.Instance;
        flags |= BindingFlags.Public;
        flags |= BindingFlags.NonPublic;
        flags |= BindingFlags.IgnoreCase;
        flags |= BindingFlags.InvokeMethod;

        this.Reflect(method, flags, parameters);
    }

    /// <summary>
    /// Reflects on custom method.
    /// </summary>
    /// <param name="method">The method to invoke.</param>
    /// <param name="flags">The invocation attribute to use.</param>
    /// <param name="parameters">An array of parameters.</param>
    protected virtual void Reflect(string method, BindingFlags flags, params object[] parameters)
    {
        // With IgnoreCase, a handler such as "onentermaterial" also matches the node type
        // "Material".
        MethodInfo methodInfo = this.GetType().GetMethod(method, flags);

        if (null != methodInfo)
        {
            try
            {
                // Exceptions from handlers are swallowed, so one failing node does not stop the
                // walk of its siblings or children.
                methodInfo.Invoke(this, parameters);
            }
            catch 
            {}
        }
    }

    /// <summary>
    /// Initiates the traversal.
    /// </summary>
    /// <param name="node">The node to traverse.</param>
    protected virtual void Traverse(ref XmlNode node)
    {
        // Evaluate is only consulted when a condition is present; a node that fails it skips its
        // children and its OnLeave as well.
        if (!String.IsNullOrEmpty(node.Condition))
        {
            if (!this.Evaluate(node))
            {
                return;
            }
        }

        if (!string.IsNullOrEmpty(node.Type))
        {        
            // Handlers are found by name as "OnEnter" plus the node type, then OnLeave runs after
            // all children.
            Reflect("OnEnter" + node.Type, new object[] { node });
        }

        if (null != node.Nodes)
        {
            for (int i = 0; i < node.Nodes.Length; i++)
            {
                Traverse(ref node.Nodes[i]);
            }
        }

        if (!string.IsNullOrEmpty(node.Type))
        {
            Reflect("OnLeave" + node.Type, new object[] { node });
        }
    }
}
