using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// Contains the AI parameters of a constructible element.
/// </summary>
public class AIParametersDatatableElement : IDatatableElement
{
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="AIParametersDatatableElement" /> class.
    /// </summary>
    public AIParametersDatatableElement()
    {
    }

    #endregion Constructors 
    #region Types (1) 

    /// <summary>
    /// Contains the AI parameters for a building.
    /// </summary>
    public class AIParameter
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AIParameter" /> class.
        /// </summary>
        public AIParameter()
        {
        }

        #endregion Constructors 
        #region Properties (5) 

        /// <summary>
        /// Gets the name of this instance.
        /// </summary>
        /// <value>
        /// The name of this instance.
        /// </value>
        [XmlIgnore]
        public StaticString Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the value of this instance.
        /// </summary>
        /// <value>
        /// The value of this instance.
        /// </value>
        [XmlIgnore]
        public float Value
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of this instance (Serializes as a string).
        /// </summary>
        /// <value>
        /// The name of this instance (Serializes as a string).
        /// </value>
        [XmlAttribute("Name")]
        public string SerializableName
        {
            get
            {
                // Relies on the implicit StaticString-to-string conversion, which maps null to an
                // empty string.
                return Name;
            }

            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// Gets the serializable value.
        /// </summary>
        /// <value>
        /// The serializable value.
        /// </value>
        [XmlAttribute("Value")]
        public string SerializableValue
        {
            get
            {
                return Value.ToString(CultureInfo.InvariantCulture);
            }

            set
            {
                // Read in the invariant culture, as data files are written; a malformed value
                // throws during deserialization.
                this.Value = float.Parse(value, CultureInfo.InvariantCulture);
            }
        }
        #endregion Properties 
    }
    #endregion Types 
    #region Properties (3) 

    /// <summary>
    /// Gets or sets the name of this instance.
    /// </summary>
    /// <value>
    /// The name of this instance.
    /// </value>
    [XmlIgnore]
    public StaticString Name
    {
        get
        {
            // Name is an alias of ConstructibleElement so the datatable keys elements by it.
            return ConstructibleElement;
        }

        set
        {
            ConstructibleElement = value;
        }
    }

    /// <summary>
    /// Gets or sets the constructible element.
    /// </summary>
    /// <value>
    /// The constructible element.
    /// </value>
    [XmlIgnore]
    public StaticString ConstructibleElement
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the AI parameters.
    /// </summary>
    /// <value>
    /// The AI parameters.
    /// </value>
    [XmlElement("AIParameter")]
    public List<AIParameter> AIParameters
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the serializable constructible element.
    /// </summary>
    /// <value>
    /// The serializable constructible element.
    /// </value>
    [XmlAttribute("ConstructibleElement")]
    public string XmlSerializableConstructibleElement
    {
        get
        {
            return ConstructibleElement;
        }

        set
        {
            ConstructibleElement = value;
        }
    }

    #endregion Properties 
    #region Methods (1) 

    /// <summary>
    /// Gets the AI parameter.
    /// </summary>
    /// <param name="aiParameterKey">The ai parameter key.</param>
    /// <returns>AI parameter value.</returns>
    public float GetAIParameter(StaticString aiParameterKey)
    {
        // Absent parameters read as 0, indistinguishable from a parameter stored as 0.
        if (null == AIParameters)
        {
            return 0;
        }

        for (int i = 0; i < AIParameters.Count; ++i)
        {
            // The first matching entry wins if names repeat.
            if (AIParameters[i].Name == aiParameterKey)
            {
                return AIParameters[i].Value;
            }
        }

        return 0;
    }
    #endregion Methods 
}
