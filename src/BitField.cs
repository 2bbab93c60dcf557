using System;

/// <summary>
/// Bit field struct class for quick bit flag operation. Ideal for quick enum states and modifiers.
/// Contains a set of useful debugging functions (human readable binary and hex representations).
/// </summary>
public struct BitField
{
    #region Methods (8) 

    // [summary]
    // Constructor from bits.
    // [/summary]
    // [param name="bits"]Initial bit field.[/param]
    public BitField(uint bits)
    {
        this.bits = bits;
    }

    // [summary]
    // Constructor from a set of bit flags.
    // [/summary]
    // [param name="flags"]Initial enumerated flags.[/param]
    public BitField(Flag flags)
    {
        // The enum shares the uint layout, so the cast keeps every bit.
        this.bits = (uint)flags;
    }

    // [summary]
    // Enumerated flags access.
    // [/summary]
    public uint Bits
    {
        get
        {
            return this.bits;
        }
        set
        {
            this.bits = value;
        }
    }

    // [summary]
    // Clear the field.
    // [/summary]
    public void ClearField()
    {
        this.SetField(0);
    }

    // [summary]
    // Fill the field.
    // [/summary]
    public void FillField()
    {
        this.SetField(uint.MaxValue);
    }

    // [summary]
    // Set Bits On.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    public void SetOn(Flag flags)
    {
        // Example: bits 0b0101 with F1 set on gives 0b0111.
        this.Bits |= (uint)flags;
    }

    // [summary]
    // Set Bits Off.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    public void SetOff(Flag flags)
    { 
        // Clears only the given bits; others stay as they were.
        this.Bits &= ~(uint)flags;
    }

    // [summary]
    // Set Bits Toggle.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    public void SetToggle(Flag flags)
    {
        // Toggling twice with the same flags restores the original field.
        this.Bits ^= (uint)flags;
    }

    // [summary]
    // Bit state query.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    // [returns]True if any bits in field match flags.[/returns]
    public bool AnyOn(Flag flags)
    {
        // Passing Clear or Zero always returns false because the mask is empty.
        return 0 != (this.Bits & (uint)flags);
    }

    // [summary]
    // Bit state query.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    // [returns]True if all bits in field match flags..[/returns]
    public bool AllOn(Flag flags)
    {
        // Passing Clear or Zero always returns true because the empty mask is trivially contained.
        return (this.Bits & (uint)flags) == (uint)flags;
    }

    // [summary]
    // Bit state query.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    // [returns]True if the bit field is equal exactly to flags.[/returns]
    public bool IsEqual(Flag flags)
    {
        // Unlike AllOn, any extra bit set in the field makes this false.
        return this.Bits == (uint)flags;
    }

    // DEBUGGING

    // [summary]
    // Decimal representation.
    // [/summary]
    // [returns]String representation of bit field.[/returns]
    public string ToStringDecimal()
    {
        string decimalBitField = string.Empty;
        try
        {
            decimalBitField = string.Format("{0}", this.Bits);
        }
        catch (ArgumentNullException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }
        catch (FormatException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }

        return decimalBitField;
    }

    // [summary]
    // Hexadecimal representation.
    // [/summary]
    // [returns]String representation of bit field.[/returns]
    public string ToStringHexadecimal()
    {
        string hexadecimalBitField = string.Empty;
        try
        {
            // x4 pads to at least four hex digits but does not truncate, so values above 0xFFFF
            // print with more digits.
            hexadecimalBitField = string.Format("{0:x4}", this.Bits);
        }
        catch (ArgumentNullException e)
        {
            Diagnostics.LogError("[BitField] ToStringHexadecimal: exception caught.", e.ToString());
        }
        catch (FormatException e)
        {
            Diagnostics.LogError("[BitField] ToStringHexadecimal: exception caught.", e.ToString());
        }

        return hexadecimalBitField;
    }

    // [summary]
    // Binary representation.
    // [/summary]
    // [returns]String representation of bit field.[/returns]
    public string ToStringBinary()
    {
        string binaryBitField = string.Empty;
        try
        {
            // Widening to long keeps the top bit from being printed as a sign; leading zeros are
            // not padded.
            binaryBitField = Convert.ToString((long)this.Bits, 2);
        }
        catch (InvalidCastException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }
        catch (OverflowException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }
        catch (ArgumentNullException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }
        catch (FormatException e)
        {
            Diagnostics.LogError("[BitField] ToStringDecimal: exception caught.", e.ToString());
        }

        return binaryBitField;
    }

    // [summary]
    // Set the entire field to flags value.
    // [/summary]
    // [param name="flags"]Flags.[/param]
    private void SetField(uint flags)
    {
        this.Bits = flags;
    }

    #endregion Methods 

    #region Types (1) 

    /// <summary>
    /// Flag enumeration type that sets the bit field as unsigned integer.
    /// </summary>
    [Flags()]
    public enum Flag : uint
    {
        /// <summary>
        /// Clear and Zero are both zero; One has every bit set, not only bit zero.
        /// </summary>
        Clear = 0x00,
        Zero = 0x00,
        One = uint.MaxValue,
        F0 = 1U << 0,
        F1 = 1U << 1,
        F2 = 1U << 2,
        F3 = 1U << 3,
        F4 = 1U << 4,
        F5 = 1U << 5,
        F6 = 1U << 6,
        F7 = 1U << 7,
        F8 = 1U << 8,
        F9 = 1U << 9,
        F10 = 1U << 10,
        F11 = 1U << 11,
        F12 = 1U << 12,
        F13 = 1U << 13,
        F14 = 1U << 14,
        F15 = 1U << 15,
        F16 = 1U << 16,
        F17 = 1U << 17,
        F18 = 1U << 18,
        F19 = 1U << 19,
        F20 = 1U << 20,
        F21 = 1U << 21,
        F22 = 1U << 22,
        F23 = 1U << 23,
        F24 = 1U << 24,
        F25 = 1U << 25,
        F26 = 1U << 26,
        F27 = 1U << 27,
        F28 = 1U << 28,
        F29 = 1U << 29,
        F30 = 1U << 30,
        F31 = 1U << 31,
    }

    #endregion Types 

    #region Fields (1) 

    private uint bits;
    #endregion Fields 
}
