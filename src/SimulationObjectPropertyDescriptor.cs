using UnityEngine;
using System;
using System.Globalization;

using System.Xml.Serialization;

/// <summary>
/// XML-loaded definition of one property: its name, start value, bounds, behaviour flags and
/// tooltip operation.
/// </summary>
[Serializable]
public class SimulationObjectPropertyDescriptor
{
    /// <summary>
    /// The flags are not independent bits. CompoundMinimum (5) and CompoundMaximum (6) both contain
    /// Compound (4), so setting either one marks the property as compound.
    /// </summary>
    [Flags]
    public enum SimulationObjectPropertyBitField
    {
        Compound = 0x00000004,
        CompoundMinimum = 0x00000005,
        CompoundMaximum = 0x00000006,
        Permanent = 0x00000010,
        Output = 0x00000020,
        Modified = 0x00000100,
		Serializable = 0x00000800, 
    };

    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectPropertyDescriptor"/> class.
    /// </summary>
    public SimulationObjectPropertyDescriptor()
    {
		MinValue = 0.0f;
		// The defaults bound a property to [0, float.MaxValue], so negative values need an
		// explicit MinValue of "Negative".
		MaxValue = float.MaxValue;
        TooltipOperationType = SimulationObjectPropertyModifierDescriptor.OperationTypes.Unknown;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectPropertyDescriptor"/> class.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="value">Value.</param>
    /// <param name="minValue">Minimum value.</param>
    /// <param name="maxValue">Maximum value.</param>
    /// <param name="flags">Flags.</param>
    public SimulationObjectPropertyDescriptor(StaticString name,
												float value,
												float minValue = 0.0f,
											    float maxValue = float.MaxValue,
												SimulationObjectPropertyBitField flags = 0)
    {
        Name = name;
        Value = value;
		MinValue = minValue;
		MaxValue = maxValue;
        // Only Compound, Output and Permanent are read from the flags argument, so compound
        // minimum or maximum must be set afterwards.
        IsCompound = ((flags & SimulationObjectPropertyBitField.Compound) == SimulationObjectPropertyBitField.Compound);
        IsOutput = ((flags & SimulationObjectPropertyBitField.Output) == SimulationObjectPropertyBitField.Output);
        IsPermanent = ((flags & SimulationObjectPropertyBitField.Permanent) == SimulationObjectPropertyBitField.Permanent);
        TooltipOperationType = SimulationObjectPropertyModifierDescriptor.OperationTypes.Unknown;
    }
    #endregion
    #region properties
    [XmlIgnore]
    public SimulationObjectPropertyBitField Flags { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyDescriptor"/> is compound.
    /// </summary>
    /// <value><c>true</c> if is compound; otherwise, <c>false</c>.</value>
    [XmlAttribute]
    public bool IsCompound
    {
        get
        {
            return ((Flags & SimulationObjectPropertyBitField.Compound) == SimulationObjectPropertyBitField.Compound);
        }
        set
        {
            if (value)
            {
                Flags |= SimulationObjectPropertyBitField.Compound;
            }
            else
            {
                Flags &=~SimulationObjectPropertyBitField.Compound;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyDescriptor"/> is a compoundMaximum.
    /// </summary>
    /// <value><c>true</c> if is compoundMaximum; otherwise, <c>false</c>.</value>
    [XmlAttribute]
    public bool IsCompoundMaximum
    {
        get
        {
			// The test requires both the Compound bit and the 0x2 bit, so a plain compound
			// property reads false here.
			return ((Flags & SimulationObjectPropertyBitField.CompoundMaximum) == SimulationObjectPropertyBitField.CompoundMaximum);
        }
        set
        {
            if (value)
            {
                Flags |= SimulationObjectPropertyBitField.CompoundMaximum;
            }
            else
            {
                // Only the bit beside Compound is cleared, so a false read after IsCompound="true"
                // keeps the property compound.
                Flags &=~(SimulationObjectPropertyBitField.CompoundMaximum ^ SimulationObjectPropertyBitField.Compound);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyDescriptor"/> is a compoundMinimum.
    /// </summary>
    /// <value><c>true</c> if is compoundMinimum; otherwise, <c>false</c>.</value>
	[XmlAttribute]
    public bool IsCompoundMinimum
    {
        get
        {
			return ((Flags & SimulationObjectPropertyBitField.CompoundMinimum) == SimulationObjectPropertyBitField.CompoundMinimum);
        }
        set
        {
            if (value)
            {
                Flags |= SimulationObjectPropertyBitField.CompoundMinimum;
            }
            else
            {
                // Only the bit beside Compound is cleared, so a false read after IsCompound="true"
                // keeps the property compound.
                Flags &=~(SimulationObjectPropertyBitField.CompoundMinimum ^ SimulationObjectPropertyBitField.Compound);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyDescriptor"/> is output.
    /// </summary>
    /// <value><c>true</c> if output; otherwise, <c>false</c>.</value>
    [XmlAttribute]
    public bool IsOutput
    {
        get
        {
            return ((Flags & SimulationObjectPropertyBitField.Output) == SimulationObjectPropertyBitField.Output);
        }
        set
        {
            if (value)
            {
                Flags |= SimulationObjectPropertyBitField.Output;
            }
            else
            {
                Flags &=~SimulationObjectPropertyBitField.Output;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SimulationObjectPropertyDescriptor"/> is permanent.
    /// </summary>
    /// <value><c>true</c> if is permanent; otherwise, <c>false</c>.</value>
    [XmlAttribute]
    public bool IsPermanent
    {
        get
        {
            return ((Flags & SimulationObjectPropertyBitField.Permanent) == SimulationObjectPropertyBitField.Permanent);
        }
        set
        {
            if (value)
            {
                Flags |= SimulationObjectPropertyBitField.Permanent;
            }
            else
            {
                Flags &= ~SimulationObjectPropertyBitField.Permanent;
            }
        }
    }

	[XmlAttribute]
	public bool IsSerializable
	{
		get
		{
			return ((Flags & SimulationObjectPropertyBitField.Serializable) == SimulationObjectPropertyBitField.Serializable);
		}
		set
		{
			if (value)
			{
				Flags |= SimulationObjectPropertyBitField.Serializable;
			}
			else
			{
				Flags &= ~SimulationObjectPropertyBitField.Serializable;
			}
		}

	}

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    [XmlIgnore]
    public StaticString Name { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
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

    /// <summary>
    /// Gets or sets the max value.
    /// </summary>
    /// <value>The max value.</value>
    [XmlIgnore]
    public float MaxValue { get; set; }
    /// <summary>
    /// Gets or sets the minimum value.
    /// </summary>
    /// <value>The minimum value.</value>
    [XmlIgnore]
    public float MinValue { get; set; }

	/// <summary>
	/// Gets or sets the type of the tooltip operation.
	/// </summary>
	/// <value>The type of the tooltip operation.</value>
	[XmlAttributeAttribute]
    public SimulationObjectPropertyModifierDescriptor.OperationTypes TooltipOperationType { get; set; }

	[XmlAttributeAttribute("MinValue")]
	public string XmlSerializableMinValue
	{
		get
		{
			// Uses the same "Negative" / empty-string convention as SimulationObjectProperty, so
			// descriptors and instances read the same XML.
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
				// Unparseable text gives a bound of 0.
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

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    [XmlAttributeAttribute]
    public float Value { get; set; }
    #endregion
}
