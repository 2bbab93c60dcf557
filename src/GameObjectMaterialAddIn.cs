/*
 * Applies a Material node to a game object's renderer. If the node names a shader, each material
 * is replaced by a fresh one built on that shader, loaded from Resources. Each material's original
 * name is reduced to a short tail. The tail is appended to a name built from the node's evaluated
 * Path, Prefix, Name and Suffix, and each texture-kind key from the correspondence table is added
 * to form a Resources path. The Texture2D found there is set on the matching shader property, and
 * the edited array is assigned back to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Traversal node applying materials.
/// </summary>
[Serializable, XmlRoot("Material"), XmlType("Material")]
public class XmlGameObjectMaterialNode : XmlNode
{
	/// <summary>
	/// Constructor.
	/// </summary>
    public XmlGameObjectMaterialNode()
	{
		Type = "Material";
        Name = System.String.Empty;
        Path = System.String.Empty;
        Prefix = System.String.Empty;
        Suffix = System.String.Empty;
	}

    [XmlAttribute("Path")]
    public string Path { get; set; }

    [XmlAttribute("Shader")]
    public string ShaderName { get; set; }

    [XmlAttribute("Prefix")]
    public string Prefix { get; set; }

    [XmlAttribute("Suffix")]
    public string Suffix { get; set; }
}

/// <summary>
/// Xml traversal add-in.
/// </summary>
public class GameObjectMaterialAddIn : SimulationObjectTraversal.AddIn
{
    /// <summary>
    /// Keys are texture-name endings appended to the composed resource name; values are the shader
    /// properties that receive the loaded texture.
    /// </summary>
    private Dictionary<string, string> correspondence;

	/// <summary>
	/// Constructor.
	/// </summary>
    public GameObjectMaterialAddIn()
    {
        correspondence = new Dictionary<string, string>();

        correspondence.Add("_DIFF", "_MainTex");
        correspondence.Add("_ILUM", "_SelfIlluminMap");
        correspondence.Add("_NORM", "_BumpMap");
        correspondence.Add("_OPA", "_AlphaMap");
        correspondence.Add("_SPEC", "_SpecMap");
    }

    public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
    {
        // Objects without a renderer are skipped, so their materials are never touched.
        if (null == gameObject.renderer)
        {
            return;
        }

        if (node is XmlGameObjectMaterialNode)
        {
            XmlGameObjectMaterialNode xmlMatNode = node as XmlGameObjectMaterialNode;

            Material[] materials = gameObject.renderer.materials;
            // One trimmed name per material, indexed by material position in the loop below.
            List<string> toKeep = new List<string>(materials.Length);
            Shader newShader = null;

            if (!String.IsNullOrEmpty(xmlMatNode.ShaderName))
            {
                // The shader name goes through the interpreter context first; if Resources has
                // nothing loadable as a Shader at that name, newShader stays null.
                string newShaderName = traversal.InterpreterContext.Evaluate(xmlMatNode.ShaderName).ToString();
                newShader = Resources.Load(newShaderName) as Shader; 
            }

            for (int i = 0; i < materials.Length; ++i)
            {
                string mat = materials[i].name;

                // The original name is read first because the fresh material replaced here
                // loses it; with no shader loaded, the original materials are kept.
                if (null != newShader)
                {
                    materials[i] = new Material(newShader);
                }

                // Example: "Wall-base01 (Instance)" loses "(Instance)" and the spaces, giving
                // "Wall-base01", then keeps the text after "-base", giving "01"; "Brick-red" keeps
                // "red"; a name with no dash is kept whole.
                mat = mat.Replace("(Instance)", string.Empty).Trim();

                if (mat.Contains("-base"))
                {
                    mat = mat.Substring(mat.IndexOf("-base") + "-base".Length);
                }
                else
                {
                    int lastDashIndex = mat.LastIndexOf('-');
                    if (lastDashIndex != -1)
                    {
                        mat = mat.Substring(lastDashIndex + 1);
                    }
                }

                toKeep.Add(mat);
            }

            string path = traversal.InterpreterContext.Evaluate(xmlMatNode.Path).ToString();
            // A non-empty path is normalized, so "Tex\Walls" becomes "Tex/Walls/"; an empty path
            // stays empty and the name starts with the prefix.
            if (!path.Equals(string.Empty))
            {
                path = path.Replace('\\', '/');

                if (!path.EndsWith("/"))
                {
                    path += '/';
                }
            }

            string prefix = traversal.InterpreterContext.Evaluate(xmlMatNode.Prefix).ToString();
            string name = traversal.InterpreterContext.Evaluate(xmlMatNode.Name).ToString();
            string suffix = traversal.InterpreterContext.Evaluate(xmlMatNode.Suffix).ToString();

            for (int i = 0; i < materials.Length; ++i)
            {
                // Example: path "Tex/", prefix "", name "Door", suffix "B" and tail "01" give
                // "Tex/DoorB01", so the first lookup is "Tex/DoorB01_DIFF".
                string variationName = path + prefix + name + suffix + toKeep[i];

                foreach (KeyValuePair<string, string> keyvalue in correspondence)
                {
                    // Three names are tried in order: with the suffix, without it, then with "_a"
                    // in its place; the result of the last try is ignored. A property the material
                    // lacks reports success, so no fallback is tried for it.
                    if(!SetTexture(ref materials[i], variationName + keyvalue.Key, keyvalue.Value))
                    {
                        string tempVariationName = path + prefix + name + toKeep[i];

                        if (!SetTexture(ref materials[i], tempVariationName + keyvalue.Key, keyvalue.Value))
                        {
                            tempVariationName = path + prefix + name + "_a" + toKeep[i];
                            SetTexture(ref materials[i], tempVariationName + keyvalue.Key, keyvalue.Value);
                        }
                    }
                }
            }

            // The edited array is assigned back so that replaced materials and new textures reach
            // the renderer.
            gameObject.renderer.materials = materials;
        }
    }

    /// <summary>
    /// Returns true when the material has no such property or the texture was loaded and set; it
    /// returns false only when the property exists but no Texture2D is found at the path.
    /// </summary>
    private bool SetTexture(ref Material material, string path, string materialProperty)
    {
        if (material.HasProperty(materialProperty))
        {
            Texture2D texture = Resources.Load(path) as Texture2D;

            if (null != texture)
            {
                material.SetTexture(materialProperty, texture);
                return true;
            }

            return false;
        }

        return true;
    }
}
