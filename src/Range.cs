using UnityEngine;
using System;

/// <summary>
/// Range standard implementation.
/// </summary>
[Serializable]
public class Range
{
    #region Properties (2) 

    /// <summary>
    /// Gets the length of the range.
    /// </summary>
    /// <value>
    /// The length.
    /// </value>
    public float Length
    {
        get
        {
            // Negative if Min was set above Max through the public fields.
            return this.Max - this.Min;
        }
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public float Value
    {
        get
        {
            return this.value;
        }

        set
        {
            // Clamps into [Min, Max]; changing Min or Max later does not re-clamp a stored value.
            this.value = Math.Min(Math.Max(value, this.Min), this.Max);
        }
    }
    #endregion Properties 

    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Range" /> class.
    /// </summary>
    public Range()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Range" /> class.
    /// </summary>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    public Range(float min, float max)
    {
        this.Min = min;
        this.Max = max;
        Diagnostics.Assert(this.Min < this.Max, "Minimum range value should be less than maximum.");

        // Set after Min and Max because the Value setter clamps against them.
        this.Value = this.Min;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Range" /> class.
    /// </summary>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    /// <param name="value">The value.</param>
    public Range(float min, float max, float value)
    {
        this.Min = min;
        this.Max = max;
        Diagnostics.Assert(this.Min < this.Max, "Minimum range value should be less than maximum.");

        this.Value = value;
    }
    #endregion Constructors 

    #region Fields (3) 

    public float Min;
    private float value;
    /// <summary>
    /// The parameterless constructor gives the range 0 to 1 with value 0.
    /// </summary>
    public float Max = 1.0f;
    #endregion Fields 
}
