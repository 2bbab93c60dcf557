using UnityEngine;
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// Runtime instance of a property, built from its descriptor. BaseValue is the unmodified start
/// value and Value is the clamped result.
/// </summary>
[Serializable]
public class SimulationObjectProperty
{
    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectProperty"/> class.
    /// </summary>
    /// <param name="propertyDescriptor">Property descriptor.</param>
    public SimulationObjectProperty (SimulationObjectPropertyDescriptor propertyDescriptor)
    {
	    Name = propertyDescriptor.Name;
	    // MinValue and MaxValue must be assigned before Value, because the Value setter clamps
	    // against them.
	    MinValue = propertyDescriptor.MinValue;
	    MaxValue = propertyDescriptor.MaxValue;
        BaseValue = propertyDescriptor.Value;
        Value = BaseValue;
        TooltipOperationType = propertyDescriptor.TooltipOperationType;
        Flags = propertyDescriptor.Flags;
    }
    #endregion
    #region properties
    /// <summary>
    /// Gets or sets the base value.
    /// </summary>
    /// <value>The base value.</value>
    public float BaseValue
    {
        get
        {
            return baseValue;
        }

        set
        {
            if (baseValue != value)
            {
                baseValue = value;
                // Modified is set only when the base value actually changes, and nothing in this
                // class clears it.
                Flags |= SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Modified;
            }
        }
    }

	/// <summary>
	/// Gets the bindings.
	/// </summary>
	/// <value>The bindings.</value>
	public List<SimulationObjectProperty> Bindings
	{
		get { return bindings; }
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SimulationObjectProperty"/> is dirty.
	/// </summary>
	/// <value><c>true</c> if is dirty; otherwise, <c>false</c>.</value>
    public bool IsDirty { get; set; }
    
    /// <summary>
    /// Gets the flags.
    /// </summary>
    /// <value>The flags.</value>
	public SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField Flags { get; set; }

	[XmlIgnore]
	public float MinValue { get; private set; }
	[XmlIgnore]
	public float MaxValue { get; private set; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    [XmlIgnoreAttribute]
    public StaticString Name 
    {
        get { return name; }
        private set { name = value; }
    }

    /// <summary>
    /// Gets the property modifiers.
    /// </summary>
    /// <value>The property modifiers.</value>
    public List<SimulationObjectPropertyModifier> PropertyModifiers
    {
        get { return propertyModifiers; }
    }

[XmlAttributeAttribute]
public SimulationObjectPropertyModifierDescriptor.OperationTypes TooltipOperationType { get; set; }

	/// <summary>
	/// Gets or sets the value.
	/// </summary>
	/// <value>The value.</value>
	public float Value
	{
		get { return value; }
		// Clamped into [MinValue, MaxValue]. For example, with min 0 and max 10, assigning 12
		// stores 10 and assigning -3 stores 0; with min 1, assigning 0 stores 1.
		set { this.value = Mathf.Min(MaxValue, Mathf.Max(MinValue, value)); }
	}
    
    [XmlAttributeAttribute("Name")]
    public string XmlSerializableName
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
    		Name = new StaticString(value);
    	}
    }
    
	[XmlAttributeAttribute("MinValue")]
	public string XmlSerializableMinValue
	{
		get
		{
			// float.MinValue is written as the word "Negative" so an unbounded minimum
			// round-trips. Other values use the invariant culture's number format.
			if (MinValue == float.MinValue)
			{
				return ("Negative");
			}
			else
			{
				return (MinValue.ToString(CultureInfo.InvariantCulture));
			}
		}
		
		set
		{
			if (value == "Negative")
			{
				MinValue = float.MinValue;
			}
			else
			{
				float v = 0.0f;
				// Unparseable text yields a bound of 0, because TryParse sets v to 0 when it
				// fails.
				float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
				MinValue = v;
			}
		}
	}
	
	[XmlAttributeAttribute("MaxValue")]
	public string XmlSerializableMaxValue
	{
		get
		{
			// An unbounded maximum is written as an empty string, and the setter reads an empty
			// string back as float.MaxValue.
			if (MaxValue == float.MaxValue)
			{
				return (string.Empty);
			}
			else
			{
				return (MaxValue.ToString(CultureInfo.InvariantCulture));
			}
		}
		
		set
		{
			if (value == string.Empty)
			{
				MaxValue = float.MaxValue;
			}
			else
			{
				float v = 0.0f;
				float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
				MaxValue = v;
			}
		}
	}
    #endregion

    #region methods
    /// <summary>
    /// Determines whether this <see cref="SimulationObjectProperty"/> has all the specified <see cref="flags"/>.
    /// </summary>
    /// <returns><c>true</c> if this <see cref="SimulationObjectProperty"/> has all flags; otherwise, <c>false</c>.</returns>
    /// <param name="flags">Flags.</param>
    public bool HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField flags)
    {
        // True only if every requested bit is set. A mask of zero always returns true.
        return (Flags & flags) == flags;
    }

    /// <summary>
    /// Determines whether this <see cref="SimulationObjectProperty"/> has any of the specified flag .
    /// </summary>
    /// <returns><c>true</c> if this instance has any flag the specified flags; otherwise, <c>false</c>.</returns>
    /// <param name="flags">Flags.</param>
    public bool HasAnyFlag(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField flags)
    {
        // True if at least one requested bit is set. A mask of zero always returns false.
        return (Flags & flags) != 0;
    }
    #endregion

    #region fields
    private StaticString name;

    private float baseValue = 0.0f;

    private float value = 0.0f;

    private List<SimulationObjectPropertyModifier> propertyModifiers = new List<SimulationObjectPropertyModifier>();

	private List<SimulationObjectProperty> bindings = new List<SimulationObjectProperty>();
    #endregion
}
