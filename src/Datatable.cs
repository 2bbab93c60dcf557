using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.XPath;

/// <summary>
/// Data table pattern implementation for managing generic collections of game configuration data.
/// Control how elements are added in the dictionary by overriding AddElement and TryGetValue.
/// </summary>
/// <typeparam name="T">Generic dictionary type.</typeparam>
public class Datatable<T> : Dictionary<StaticString, T>, IDatatable<T> where T : IDatatableElement
{
    #region Methods (14) 

    public XmlAttributeOverrides Overrides { get; set; }

    public Type[] ExtraTypes { get; set; }

    public bool IsSilent
    {
        get
        {
            return this.isSilent;
        }

        set
        {
            this.isSilent = value;
        }
    }
    
    /// <summary>
    /// Immediately contains a element into datatable with the string key.
    /// </summary>
    /// <param name="name">Key of element to find, can be null.</param>
    /// <returns>True results.</returns>
    public bool Contains(string name)
    {
        // The string converts implicitly to a StaticString key, interning it if new.
        return this.ContainsKey(name);
    }

    /// <summary>
    /// Immediately returns an element from datatable with the string key.
    /// </summary>
    /// <param name="name">Key of element to find, can be null.</param>
    /// <returns>Found element, otherwise default value.</returns>
    public virtual T GetValue(string name)
    {
        T value;
        if (TryGetValue(name, out value))
        {
            return value;
        }

        return default(T);
    }

    /// <summary>
    /// Immediately returns an element from datatable with the string key.
    /// </summary>
    /// <param name="name">Key of element to find, can be null.</param>
    /// <param name="defaultValue">Fallback value in case is not present.</param>
    /// <returns>Found element, otherwise default value.</returns>
    public virtual T GetValue(string name, T defaultValue)
    {
        T value;
        if (TryGetValue(name, out value))
        {
            return value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Immediately gets the values of the datatable.
    /// </summary>
    /// <returns>Collection of values.</returns>
    public virtual T[] GetValues()
    {
        var result = new T[this.Values.Count];
        // The returned array is a snapshot; later additions do not appear in it.
        this.Values.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Deserialize elements synchronously and then add valid ones.
    /// </summary>
    /// <param name="elements">Collection of elements.</param>
    public void Deserialize(IEnumerable<T> elements)
    {
        foreach (var current in elements)
        {
            this.AddElement(current);
        }
    }

    /// <summary>
    /// Deserialize paths synchronously and then add valid ones.
    /// </summary>
    /// <param name="xmlPaths">Collection of paths.</param>
    public void Deserialize(IEnumerable<string> xmlPaths)
    {
        foreach (var current in xmlPaths)
        {
            // Null or empty paths are skipped silently.
            if (!string.IsNullOrEmpty(current))
            {
                this.Deserialize(current);
            }
        }
    }

    /// <summary>
    /// Deserialize assets synchronously and then add valid ones.
    /// </summary>
    /// <param name="xmlAsset">Collection of assets.</param>
    public void Deserialize(IEnumerable<UnityEngine.TextAsset> xmlAsset)
    {
        foreach (var current in xmlAsset)
        {
            if (null != current)
            {
                this.Deserialize(current);
            }
        }
    }

    /// <summary>
    /// Deserializes a xml path synchronously from persistent data (write) path.
    /// </summary>
    /// <param name="xmlPath">Xml path relative to persistent data path.</param>
    /// <returns>
    /// Collection of the serialized elements from the given path.
    /// </returns>
    public virtual T[] Deserialize(string xmlPath)
    {
        FileStream file = null;
        try
        {
	        file = new FileStream (xmlPath, FileMode.Open, FileAccess.Read);
	        var xmlRootAttribute = new XmlRootAttribute();
	        // The XML root element must be named Datatable.
	        xmlRootAttribute.ElementName = datatableRootName;
	        List<T> list = null;
	        // With overrides set, the elements are read through a SerializableList wrapper so the
	        // overrides and extra types apply.
	        if (this.Overrides != null)
	        {
	            var xmlSerializer = new XmlSerializer(typeof(SerializableList<T>), this.Overrides, this.ExtraTypes, xmlRootAttribute, string.Empty);
	            list = ((SerializableList<T>)xmlSerializer.Deserialize(file)).Elements;
	        }
	        else
	        {
	            var xmlSerializer = listXmlSerializer ?? (listXmlSerializer = new XmlSerializer(typeof(List<T>), xmlRootAttribute));
	            list = (List<T>)xmlSerializer.Deserialize(file);
	        }

	        foreach (var current in list)
	        {
	            this.AddElement(current);
	        }

	        // Returns the elements as parsed, including ones AddElement rejected.
	        file.Close();
	        return list.ToArray();
        }
        catch (Exception exception)
        {
            Diagnostics.LogError("Datatable of type " + typeof(T).ToString() + " cannot open the file with path : " + xmlPath +
                " Exception : " + exception.ToString());
            // Any failure, missing file or bad XML, is logged and yields null; elements added
            // before the failure stay in the table.
            return null;
        }
        finally
        {
            if (file != null)
            {
                file.Close();
            }
        }
    }

    /// <summary>
    /// Deserialize an asset synchronously and then add valid ones, xml input is a string read from an asset.
    /// </summary>
    /// <param name="xmlAsset">Asset with xml input.</param>
    public virtual void Deserialize(UnityEngine.TextAsset xmlAsset)
    {
        try
        {
            TextReader textReader = new StringReader(xmlAsset.text);
            // The static lock serializes access to Set.xml across every datatable type in this
            // process.
            lock (lockobject)
            {
                if (!File.Exists("Set.xml"))
                {
                    File.CreateText("Set.xml").Close();
                }

                var sr = new StreamReader("Set.xml");
                var theset = sr.ReadToEnd();                
                sr.Close();
                // The key is the string hash of the asset text, so two different texts with the
                // same hash share one section.
                var hash = xmlAsset.text.GetHashCode().ToString();
                var start = theset.IndexOf("<!--Start" + hash + hash + "Start-->");
                var end = theset.IndexOf("<!--End" + hash + hash + "End-->");
                // A first sighting appends the asset text wrapped in start and end markers; later
                // loads read that cached copy back instead of the asset.
                if (start == -1 || end == -1)
                {
                    var sw = new StreamWriter("Set.xml", true, Encoding.UTF8);
                    sw.Write("<!--Start" + hash + hash + "Start-->");
                    sw.Write(xmlAsset.text);
                    sw.Write("<!--End" + hash + hash + "End-->");
                    sw.Close();
                }
                else
                {
                    // The section runs from the start marker up to the end marker, with the start
                    // marker removed.
                    var set = theset.Substring(start, end - start).Replace("<!--Start" + hash + hash + "Start-->", "");
                    textReader = new StringReader(set);
                }

                theset = null;
            }

	        var xmlRootAttribute = new XmlRootAttribute { ElementName = datatableRootName };
	        IEnumerable<T> result = null;
	        if (this.Overrides != null)
	        {
	            var xmlSerializer = new XmlSerializer(typeof(SerializableList<T>), this.Overrides, this.ExtraTypes, xmlRootAttribute, string.Empty);
	            result = ((SerializableList<T>)xmlSerializer.Deserialize(textReader)).Elements;
	        }
	        else
	        {
	            var xmlSerializer = listXmlSerializer ?? (listXmlSerializer = new XmlSerializer(typeof(List<T>), xmlRootAttribute));
	            result = (List<T>)xmlSerializer.Deserialize(textReader);
	        }

	        foreach (var current in result)
	        {
	            this.AddElement(current);
	        }

	        // The reader is only closed on success.
	        textReader.Close();
        }
        catch (Exception exception)
        {
            // Errors are logged, not thrown; a partial load keeps whatever elements were added.
            Diagnostics.LogError("Datatable of type " + typeof(T) + " has encoured an error. Exception : " + exception.ToString());
        }
    }

    /// <summary>
    /// Serializes to xml path synchronously the inner dictionary of this datatable.
    /// </summary>
    /// <param name="xmlPath">Xml path of destination file.</param>
    public virtual void Serialize(string xmlPath)
    {
        try
        {
            /*Using create navigator/xmlwriter (Microsoft.Net 3.5) should be faster than using xml dom document directly,
             because it prevents parsing the document and running xpath.
             The downside is that namespaces (xmlns:...) have to be repeated at each lowest child xml element.*/
            var xmlDocument = new XmlDocument();
            XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, string.Empty);
            XmlElement rootXmlElement = xmlDocument.CreateElement(datatableRootName);
            XmlAttribute xsiNamespaceAttribute = xmlDocument.CreateAttribute("xmlns:xsi");
            xsiNamespaceAttribute.Value = "http://www.w3.org/2001/XMLSchema-instance";
            rootXmlElement.Attributes.Append(xsiNamespaceAttribute);
            XmlAttribute xsdNamespaceAttribute = xmlDocument.CreateAttribute("xmlns:xsd");
            xsdNamespaceAttribute.Value = "http://www.w3.org/2001/XMLSchema";
            rootXmlElement.Attributes.Append(xsdNamespaceAttribute);
            xmlDocument.AppendChild(xmlDeclaration);
            xmlDocument.AppendChild(rootXmlElement);

            XPathNavigator navigator = rootXmlElement.CreateNavigator();
            // Elements are written straight under the root element through the navigator instead
            // of building each one as a DOM node.
            using (XmlWriter datatableWriter = navigator.AppendChild())
            {
                // Something written first keeps XmlSerializer from starting a document, which
                // this fragment writer refuses.
                datatableWriter.WriteWhitespace(string.Empty);
                foreach (IDatatableElement current in this.GetValues())
                {
                    // Serializes as type T, so the overrides and extra types used by Deserialize
                    // are not applied.
                    var dataElementXmlSerializer = new XmlSerializer(typeof(T));
                    dataElementXmlSerializer.Serialize(datatableWriter, current);
                }
            }

            string directory = Path.GetDirectoryName(xmlPath);
            // An xmlPath without a directory part gives an empty directory name: nothing to create.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            xmlDocument.Save(xmlPath);
        }
        catch (Exception exception)
        {
            Diagnostics.LogWarning("[Datatable] Serialize: failed to serialize the datatable to file '" + xmlPath + "'.", exception.ToString());
        }
    }

    /// <summary>
    /// Try to get the value associated with the specified key, 
    /// in mode with strings (react like a Dictionary with string keys).
    /// </summary>
    /// <param name="name">Key.</param>
    /// <param name="value">Output value.</param>
    /// <returns>True if key is found.</returns>
    public virtual bool TryGetValue(string name, out T value)
    {
        return base.TryGetValue(name, out value);
    }

    /// <summary>
    /// Adds a datatable element to this instance.
    /// If a element with the same key already exists then the behaviour depends on mode,
    /// Silent mode will replace the old element with the new one, 
    /// Stricter options will log an error, keep value and ignore the new data.
    /// All Add operationters on the set member should pass thru here.
    /// </summary>
    /// <param name="dataElement">Datatable element.</param>
    protected virtual void AddElement(T dataElement)
    {
        // Elements without a name are rejected because the name is the dictionary key.
        if (string.IsNullOrEmpty (dataElement.Name))
        {
            Diagnostics.LogError("[Datatable] AddElement: The element has no name.", "(datatable of type: " + this.GetType() +
                ", element of type: " + dataElement.GetType() + ")");
            return;
        }

        if (!this.ContainsKey(dataElement.Name))
        {
            this.Add(dataElement.Name, dataElement);
        }
        else
        {
            // Silent mode is the default, so by default a later duplicate replaces the earlier
            // one.
            if (this.isSilent)
            {
                this[dataElement.Name] = dataElement;
            }
            else
            {
                Diagnostics.LogError("Key already exists : " + dataElement.Name + ". This element has been skiped.");
            }
        }
    }

    /// <summary>
    /// Unloads the game datatables.
    /// </summary>
    protected virtual void UnloadGame()
    {
    }
    #endregion Methods 

    #region Fields (4) 

    private const string datatableRootName = "Datatable";
    /// <summary>
    /// Made once and kept: each serializer made with a root override generates an assembly that
    /// is never unloaded.
    /// </summary>
    private static XmlSerializer listXmlSerializer;
    private static object lockobject = new object();
    /// <summary>
    /// Starts true, so duplicates overwrite unless a caller sets IsSilent to false.
    /// </summary>
    private bool isSilent = true;
    #endregion Fields 
}
