using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlType("Fallback"), XmlRoot("Fallback")]
public class XmlFallbackNode : XmlNode
{
	/// <summary>
	/// Constructor.
	/// </summary>
    public XmlFallbackNode()
    {
		Type = "Fallback";
    }
}


/// <summary>
/// Xml serialization class of one single mapping.
/// </summary>
[Serializable, XmlType("Mapping"), XmlRoot("Mapping")]
public class XmlMapping
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public XmlMapping()
	{}

    /// <summary>
	/// Gets or sets category name of the mapping.
	/// </summary>	
    [XmlAttribute("Category")]
    public string Category { get; set; }

    /// <summary>
	/// Gets or sets the set of nodes within the mapping. 	
	/// </summary>
    [XmlElement(Type = typeof(XmlNode), ElementName = "Node")]
    [XmlElement(Type = typeof(XmlVariationNode), ElementName = "Variation")]
    [XmlElement(Type = typeof(XmlGameObjectNode), ElementName = "GameObject")]
    [XmlElement(Type = typeof(XmlFallbackNode), ElementName = "Fallback")]
    public XmlNode[] Nodes { get; set; }

    /// <summary>
    /// Custom post deserialization mecanism
    /// </summary>
    internal void OnPostDeserialize()
    {
        if (null != Nodes)
        {
            foreach (XmlNode node in Nodes)
            {
                node.OnPostDeserialize();
            }
        }
    }
}

public class XmlMappingCollection
{
    // maps a category to a collection of xml mappings
    private Dictionary<string, List<XmlMapping>> mappings = new Dictionary<string, List<XmlMapping>>();

    /// <summary>
    /// Extra types passed to XmlSerializer so derived nodes in Node arrays can be read back.
    /// </summary>
    private Type[] types = new Type[]
    {
        typeof(XmlNode),
        typeof(XmlGameObjectNode),
        typeof(XmlGameObjectMaterialNode),
        typeof(XmlGameObjectTransformNode),
        typeof(XmlVariationNode)
    };

    /// <summary>
    /// Made once and kept: each serializer made with extra types generates an assembly that is
    /// never unloaded.
    /// </summary>
    private static XmlSerializer mappingSerializer;

    /// <summary>
    /// Constructor.
    /// </summary>
    public XmlMappingCollection()
    {      
    }

    public void Deserialize(string path)
    {
        if (null == path)
        {
            throw new ArgumentNullException();
        }

        // A missing file is skipped silently, while a null path throws.
        if (!File.Exists(path))
        {
            return;
        }

        XmlDocument document = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while loading.
        document.XmlResolver = null;
        document.Load(path);

        // Only Mapping elements directly under a Mappings root are read; others are skipped.
        XmlNodeList nodes = document.SelectNodes("/Mappings/Mapping");
        foreach (XmlElement xmlNode in nodes)
        {
            Deserialize(xmlNode);
        }
    }

    /// <summary>
    /// Deserializes an xml mapping element into the collection.
    /// </summary>
    /// <param name="element">The xml mapping element.</param>
    public void Deserialize(XmlElement element)
    {
        if (null == element)
        {
            throw new ArgumentNullException();
        }

        // One mapping is deserialized from its own outer XML, so a broken mapping is logged and
        // the rest still load.
        XmlSerializer serializer = mappingSerializer ?? (mappingSerializer = new XmlSerializer(typeof(XmlMapping), types));
        TextReader reader = new StringReader(element.OuterXml);

        try
        {
            if (null != serializer && null != reader)
            {
                XmlMapping obj = serializer.Deserialize(reader) as XmlMapping;

                // OnPostDeserialize runs here and again before the add, so node post-processing
                // must tolerate running twice.
                obj.OnPostDeserialize();

                // Mappings with no category or no nodes are dropped without a log entry.
                if (!string.IsNullOrEmpty(obj.Category) && null != obj.Nodes)
                {
                    List<XmlMapping> result;

                    if (!mappings.TryGetValue(obj.Category, out result))
                    {
                        result = new List<XmlMapping>();
                        mappings.Add(obj.Category, result);
                    }

                    obj.OnPostDeserialize();

                    result.Add(obj);
                }
            }
        }
        catch (Exception e)
        {
            Diagnostics.LogError("[XmlMappingCollection] Deserialize: deserialization failed.", e.Message);
        }
        finally
        {
            reader.Close();
        }
    }

    public XmlMapping[] Resolve(string category)
    {
        List<XmlMapping> results = null;

        if (!string.IsNullOrEmpty(category) &&
            mappings.TryGetValue(category, out results))
        {
            // Returns a copy; callers changing it do not alter the collection. An unknown or empty
            // category gives null, not an empty array.
            return results.ToArray();
        }

        return null;
    }
}
