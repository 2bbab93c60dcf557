using System;

using System.Xml.Serialization;

/// <summary>
/// XML-loaded description of one modifier: which path it reaches, which property it targets, the
/// operation, and the value or binding.
/// </summary>
[Serializable]
public class SimulationObjectPropertyModifierDescriptor
{
    #region serialization flags
    /// <summary>
    /// Bit values behind the IsBase and ValueMustBePositive booleans, which share the single Flags
    /// word.
    /// </summary>
    [Flags]
    public enum SimulationObjectPropertyModifierDescriptorFlags : uint
    {
        IsBase = 0x00000001,
        ValueMustBePositive = 0x00000002,
    };
    #endregion
    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectPropertyModifierDescriptor"/> class.
    /// </summary>
    public SimulationObjectPropertyModifierDescriptor()
    {
        // Defaults for a modifier loaded from XML: addition, priority 0, bound on the source, and
        // visible in tooltips.
        OperationType = OperationTypes.Addition;
        Flags = 0;
        IsBase = false;
        ValueMustBePositive = false;
        Priority = 0;
        BindOnSource = true;
        TooltipVisibility = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectPropertyModifierDescriptor"/> class.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="targetProperty">Target property.</param>
    /// <param name="value">Value.</param>
    /// <param name="operationType">Operation type.</param>
    public SimulationObjectPropertyModifierDescriptor(StaticString path, StaticString targetProperty, string value, OperationTypes operationType)
    {
        // Assigning SerializablePath parses the string into a SimulationObjectPropertyPath.
        SerializablePath = path;
        TargetProperty = targetProperty;
        Value = value;
        OperationType = operationType;
        Flags = 0;
        IsBase = false;
        ValueMustBePositive = false;
        Priority = 0;
        BindOnSource = true;
        TooltipVisibility = true;
    }
    #endregion

    #region enumerator
    /// <summary>
    /// Operation types.
    /// </summary>
    public enum OperationTypes
    {
        /// <summary>
        /// Declaration order matters, because modifiers with equal Priority are sorted by this
        /// enum. Addition therefore runs before Percent.
        /// </summary>
        Addition,
        Soustraction,
        Multiplication,
        Division,
        Percent,
        Unknown,
    }
    #endregion
    
    #region properties
    [XmlIgnore]
    public uint Flags { get; protected set; }

	[XmlAttribute]
	public bool BindOnSource { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this is a base
    /// <see cref="SimulationObjectPropertyModifierDescriptor"/> .
    /// </summary>
    /// <value><c>true</c> if this is a base <see cref="SimulationObjectPropertyModifierDescriptor"/> ; otherwise, <c>false</c>.</value>
    [XmlAttributeAttribute]
    public bool IsBase
    {
        get
        {
            // Flags is the single store for IsBase, so the boolean and the bit always agree.
            return (Flags & (uint)SimulationObjectPropertyModifierDescriptorFlags.IsBase) == (uint)SimulationObjectPropertyModifierDescriptorFlags.IsBase;
        }
        set
        {
            if (value)
            {
                Flags |=(uint)SimulationObjectPropertyModifierDescriptorFlags.IsBase;
            }
            else
            {
                Flags &=~(uint)SimulationObjectPropertyModifierDescriptorFlags.IsBase;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyModifierDescriptor"/> value must be positive.
    /// </summary>
    /// <value><c>true</c> if value must be positive; otherwise, <c>false</c>.</value>
    [XmlAttributeAttribute]
    public bool ValueMustBePositive
    {
        get
        {
            return (Flags & (uint)SimulationObjectPropertyModifierDescriptorFlags.ValueMustBePositive) == (uint)SimulationObjectPropertyModifierDescriptorFlags.ValueMustBePositive;
        }
        set
        {
            if (value)
            {
                Flags |=(uint)SimulationObjectPropertyModifierDescriptorFlags.ValueMustBePositive;
            }
            else
            {
                Flags &=~(uint)SimulationObjectPropertyModifierDescriptorFlags.ValueMustBePositive;
            }
        }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [XmlAttributeAttribute]
    public virtual string Value { get; set; }

    /// <summary>
    /// Gets or sets the type of the operation.
    /// </summary>
    /// <value>The type of the operation.</value>
    [XmlAttribute]
    public virtual OperationTypes OperationType { get; set; }

    /// <summary>
    /// Gets or sets the path.
    /// </summary>
    /// <value>The path.</value>
    [XmlIgnore]
    public SimulationObjectPropertyPath Path { get; set; }

    /// <summary>
    /// Gets or sets the priority.
    /// </summary>
    /// <value>The priority.</value>
    [XmlAttribute]
    public float Priority { get; set; }

	/// <summary>
	/// Gets or sets the serializable name of the target property.
	/// </summary>
	/// <value>The name of the target property.</value>
	[XmlAttributeAttribute("TargetProperty")]
	public string SerializableTargetProperty
	{
		get
		{
			if (TargetProperty != null)
			{
				return (TargetProperty.ToString());
			}
			else
			{
				return (string.Empty);
			}
		}
		
		set
		{
			TargetProperty = new StaticString(value);
		}
	}

    /// <summary>
    /// Gets or sets the target property.
    /// </summary>
    /// <value>The target property.</value>
    [XmlIgnoreAttribute]
	public StaticString TargetProperty { get; set; }

	[XmlAttributeAttribute]
	public bool TooltipVisibility { get; set; }

    [XmlAttributeAttribute("Path")]
	public string SerializablePath
	{
		get
		{
			if (Path != null)
			{
				return (Path.ToString());
			}
			else
			{
				return (string.Empty);
			}
		}

		set
		{
			// Each assignment parses a new path from the text.
			Path = new SimulationObjectPropertyPath(value);
		}
	}
	#endregion
   
	#region methods
    /// <summary>
    /// Virtual so that subclasses can produce their own modifier type for the same owner, source
    /// and descriptor.
    /// </summary>
    public virtual SimulationObjectPropertyModifier CreatePropertyModifier(SimulationObject owner, SimulationObject source, SimulationObjectDescriptor descriptorSource)
	{
		return (new SimulationObjectPropertyModifier(owner, this, source, descriptorSource));
	}

    #endregion

    #region fields
    #endregion
}
