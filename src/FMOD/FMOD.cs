/*
 * Wraps creation of a native FMOD system: Factory.System_Create calls the imported
 * FMOD_System_Create from the library named in VERSION.dll. On success it stores the returned
 * handle in a new System object through setRaw and hands that object back through the ref
 * parameter. DELAYTYPE_UTILITY holds private helpers that add or subtract two hi/lo pairs of
 * 32-bit values.
 */
using System;
using System.Runtime.InteropServices;
namespace FMOD
{

public class VERSION
{
    public const int    number     = 275971;
    public const string dll        = "fmodex";
}

/// <summary>
/// The add helper detects a carry when the low sum wraps below lo1, for example 0xFFFFFFFF + 1
/// gives lo 0 and one more in hi; the subtract helper borrows the same way.
/// </summary>
public class DELAYTYPE_UTILITY
{
    // Emulates a 64bit add operation.
    private void FMOD_64BIT_ADD (ref uint hi1, ref uint lo1, uint hi2, uint lo2) { hi1 = hi1 + hi2 + ((lo1 + lo2 < lo1) ? (uint)1 : (uint)0); lo1 = lo1 + lo2; }
    // Emulates a 64bit subtract operation.
    private void FMOD_64BIT_SUB (ref uint hi1, ref uint lo1, uint hi2, uint lo2) { hi1 = hi1 - hi2 - ((lo1 - lo2 > lo1) ? (uint)1 : (uint)0); lo1 = lo1 - lo2; }

}

public class Factory
{
    [DllImport(VERSION.dll)]
    private static extern RESULT FMOD_System_Create(ref IntPtr system);

    public static RESULT System_Create(ref System system)
    {
        // Any process whose pointer size is not 4 bytes gets ERR_FILE_BAD before the native call
        // is made, and the ref argument stays untouched.
        if (global::System.IntPtr.Size != 4)
        {
            return RESULT.ERR_FILE_BAD;
        }

        RESULT           result = RESULT.OK;
        IntPtr           systemraw;
        systemraw = new IntPtr();
        System systemFMOD = null;

        result = FMOD_System_Create(ref systemraw);
        // On a native failure the error code is returned as is and no wrapper is assigned.
        if (result != RESULT.OK)
        {
            return result;
        }

        systemFMOD = new System();
        systemFMOD.setRaw(systemraw);
        system = systemFMOD;

        return result;
    }
}
}
