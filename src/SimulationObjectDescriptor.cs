using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

/// <summary>
/// Data-table entry that defines a kind of simulation object by its properties and the modifiers it
/// applies. Name and Type are stored as StaticString and exposed to XML as plain strings.
/// </summary>
[Serializable]
public class SimulationObjectDescriptor
    : IDatatableElement
{
    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectDescriptor"/> class.
    /// </summary>
    public SimulationObjectDescriptor()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectDescriptor"/> class.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="type">Type.</param>
    public SimulationObjectDescriptor(string name, string type)
    {
        Name = name;
        Type = type;
    }
    #endregion

    #region properties
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    [XmlAttributeAttribute("Name")]
    public string SerializableName
    {
        get
        {
            if (Name != null)
            {
                return (Name.ToString());
            }
            else
            {
                return (string.Empty);
            }
        }

        set
        {
            // A missing Name attribute is never passed to this setter, so Name stays null and
            // reads back as an empty string.
            Name = new StaticString(value);
        }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    [XmlIgnore]
    public StaticString Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    /// <summary>
    /// Gets or sets the property modifier descriptors.
    /// </summary>
    /// <value>The property modifier descriptors.</value>
    [XmlArray("SimulationObjectPropertyModifierDescriptors")]
    [XmlArrayItem(ElementName = "SimulationObjectPropertyBinaryModifierDescriptor", Type = typeof(SimulationObjectPropertyBinaryModifierDescriptor))]
    [XmlArrayItem(ElementName = "SimulationObjectPropertyModifierDescriptor", Type = typeof(SimulationObjectPropertyModifierDescriptor))]
    public List<SimulationObjectPropertyModifierDescriptor> PropertyModifierDescriptors
    {
        get
        {
            // The element name in XML chooses whether each entry is deserialized as the binary or
            // the plain modifier descriptor.
            return propertyModifierDescriptors;
        }
        set
        {
            propertyModifierDescriptors = value;
        }
    }

    /// <summary>
    /// Gets or sets the property descriptors.
    /// </summary>
    /// <value>The property descriptors.</value>
    [XmlArray("SimulationObjectPropertyDescriptors")]
    public List<SimulationObjectPropertyDescriptor> PropertyDescriptors
    {
        get
        {
            return propertyDescriptors;
        }
        set
        {
            propertyDescriptors = value;
        }
    }

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SimulationObjectDescriptor"/> is serializable.
	/// </summary>
	/// <value><c>true</c> if serializable; otherwise, <c>false</c>.</value>
	[XmlAttributeAttribute]
	public bool Serializable { get; set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    [XmlAttributeAttribute("Type")]
    public string SerializableType
    {
        get
        {
            if (Type != null)
            {

                return (Type.ToString());
            }
            else
            {
                return (string.Empty);
            }
        }

        set
        {
			Type = new StaticString(value);
        }
    }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    [XmlIgnore]
	public StaticString Type { get; set; }
	#endregion
        
    #region methods
    #endregion

    #region fields
    private StaticString name;
    /// <summary>
    /// Both lists start empty rather than null, so a table with no entries still iterates safely.
    /// </summary>
    private List<SimulationObjectPropertyModifierDescriptor> propertyModifierDescriptors = new List<SimulationObjectPropertyModifierDescriptor>();
    private List<SimulationObjectPropertyDescriptor> propertyDescriptors = new List<SimulationObjectPropertyDescriptor>();
    #endregion
}
