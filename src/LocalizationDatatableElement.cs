/*
 * Holds a localized name and its value as StaticStrings, which XML serialization maps through
 * string properties: the name to a Name attribute, the value to the element's text.
 */
using System.Xml.Serialization;

[XmlType("LocalizationPair")]
[XmlRoot("LocalizationPair")]
public class LocalizationDatatableElement : IDatatableElement
{
    #region Constructors and Destructor

    public LocalizationDatatableElement()
    {
    }

    public LocalizationDatatableElement(StaticString name, StaticString value)
    {
        this.Name = name;
        this.Value = value;
    }
    #endregion Constructors 

    #region Properties (4) 

    [XmlIgnore]
    public StaticString Name { get; set; }

    [XmlIgnore]
    public StaticString Value { get; set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get
        {
            // A null Name is written as an empty string, as is a null Value below.
            if (null != Name)
                return Name.ToString();
            return string.Empty;
        }
        set
        {
            // Reading interns the text in the shared StaticString table.
            Name = new StaticString(value);
        }
    }

    [XmlText]
    public string XmlSerializableValue
    {
        get
        {
            if (null != Value)
                return Value.ToString();
            return string.Empty;
        }
        set
        {
            Value = new StaticString(value);
        }
    }
    #endregion Properties 
}
