using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

/// <summary>
/// A class to use in place of strings that are often used as keys in dictionaries etc.
/// Equality compare is performed in by enumerating into a global table of strings and comparing the integer indexes instead of characters.
/// Much faster compare for larger strings.
/// No import string interning from the .Net framework required, and allow globally unique strings for multiplatform code.
/// Useful for resource names etc.
/// Use the StaticString Empty if you need a cached empty string.
/// </summary>
[XmlRoot("StaticString")]
[Serializable]
public class StaticString : IComparable<StaticString>, IXmlSerializable
{
    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="StaticString" /> class.
    /// Constructor for the XmlSerializer.
    /// </summary>
    public StaticString()
    {
        // Handle 0 is reserved for the empty string, so a default instance equals
        // StaticString.Empty.
        this.handle = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StaticString" /> class.
    /// Constructor from a normal string.
    /// </summary>
    /// <param name="x">Input string.</param>
    public StaticString(string x)
    {
        // Subclass reference equals to get around the non-virtual == operator.
        if (object.ReferenceEquals(x, null))
        {
            // A null string maps to the empty-string handle, so null and "" become equal keys.
            this.handle = 0;
        }
        else
        {
            int handle;
            if (handles.TryGetValue(x, out handle))
            {
                this.handle = handle;
            }
            else
            {
                // Handles are list indexes assigned in first-seen order and never released, so the
                // tables only grow.
                this.handle = strings.Count;
                strings.Add(x);
                handles.Add(x, this.handle);
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StaticString" /> class.
    /// Copy constructor.
    /// </summary>
    /// <param name="x">The StaticString to copy from.</param>
    public StaticString(StaticString x)
    {
        // Subclass reference equals to get around the non-virtual == operator.
        if (object.ReferenceEquals(x, null))
        {
            this.handle = 0;
        }
        else
        {
            this.handle = x.handle;
        }
    }

    #endregion Constructors 
    #region Properties (1) 

    /// <summary>
    /// Gets a global string.Empty.
    /// </summary>
    /// <value>
    /// The empty.
    /// </value>
    public static StaticString Empty { get; private set; }

    #endregion Properties 
    #region Methods (11) 

    /// <summary>
    /// Compares the specified x.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <returns>Compare result.</returns>
    public static int Compare(StaticString x, StaticString y)
    {
        if (x == y)
        {
            return 0;
        }

        // Handles follow creation order, not text order, so ordinal text comparison is used here;
        // CompareTo orders by handle instead.
        return string.CompareOrdinal(x, y);
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.
    /// </summary>
    /// <param name="x">The <see cref="T:System.Object" /> to compare with the current <see cref="T:System.Object" />.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />; otherwise, <c>false</c>.</returns>
    public override bool Equals(object x)
    {
        if (object.ReferenceEquals(x, null))
        {
            return false;
        }

        if (x.GetType() == typeof(StaticString))
        {
            // Exact type check: a subclass instance never equals a StaticString here.
            return (x as StaticString).handle == this.handle;
        }
        else if (x.GetType() == typeof(string))
        {
            // Comparing with a plain string compares text, while GetHashCode uses the handle, so
            // mixed keys must not share a hashed collection.
            return (x as string).Equals((string)this);
        }

        // Type object.
        return false;
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode()
    {
        // Equal handles mean equal text, since each string is stored once.
        return this.handle;
    }

    /// <summary>
    /// Compares to.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns>Handle compare result.</returns>
    public int CompareTo(StaticString obj)
    {
        // Orders by first-seen registration, not alphabetically; throws on a null argument.
        return this.handle.CompareTo(obj.handle);
    }

    /// <summary>
    /// Returns a <see cref="T:System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
        return strings[this.handle];
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    /// <returns>Null.</returns>
    public XmlSchema GetSchema()
    {
        return null;
    }

    /// <summary>
    /// Overridden read xml method to access pool.
    /// </summary>
    /// <param name="reader">Xml reader.</param>
    public void ReadXml(XmlReader reader)
    {
        // Reads the whole element, end tag included, and interns its text the same way as the
        // string constructor.
        string s = reader.ReadElementContentAsString();

        int handle;
        if (handles.TryGetValue(s, out handle))
        {
            this.handle = handle;
        }
        else
        {
            this.handle = strings.Count;
            strings.Add(s);
            handles.Add(s, this.handle);
        }
    }

    /// <summary>
    /// Write the value of this instance into an xml text node.
    /// </summary>
    /// <param name="writer">XML writer.</param>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteString(this.ToString());
    }

    // Redirect operators to faster integer handle compares.

    /// <summary>
    /// Performs an implicit conversion from <see cref="StaticString"/> to <see cref="System.String"/>.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <returns>
    /// A string that represents the static string.
    /// </returns>
    public static implicit operator string(StaticString x)
    {
        if (object.ReferenceEquals(x, null))
        {
            return string.Empty;
        }

        // A null StaticString converts to "" rather than null.
        return strings[x.handle];
    }

    /// <summary>
    /// Performs an implicit conversion from <see cref="System.String"/> to <see cref="StaticString"/>.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <returns>
    /// The result of the conversion.
    /// </returns>
    public static implicit operator StaticString(string x)
    {
        return new StaticString(x);
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator ==(StaticString x, StaticString y)
    {
        if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null))
        {
            return true; 
        }

        if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
        {
            return false;
        }

        // Handle equality is equivalent to text equality because interning gives one handle per
        // distinct string.
        return x.handle == y.handle;
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator !=(StaticString x, StaticString y)
    {
        if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null))
        {
            return false; 
        }

        if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
        {
            return true;
        }

        return x.handle != y.handle;
    }
    #endregion Methods 
    #region Fields (4) 

    /// <summary>
    /// These tables are static and unsynchronized, so creating StaticStrings from several threads
    /// at once can corrupt them.
    /// </summary>
    private static Dictionary<string, int> handles;
    private static List<string> strings;
    private int handle;
    #endregion Fields 

    #region Constructors (1) 

    /// <summary>
    /// Initializes static members of the <see cref="StaticString" /> class.
    /// Static constructor. Adds a global handle for empty string.
    /// </summary>
    static StaticString()
    {
        handles = new Dictionary<string, int>();

        // Global handle zero is the empty string.
        handles.Add(string.Empty, 0);

        strings = new List<string>();
        strings.Add(string.Empty);

        // Built with the parameterless constructor so it holds handle 0.
        StaticString.Empty = new StaticString();
    }
    #endregion Constructors 
}
