using System;

/// <summary>
/// Logs errors and warnings to standard error. A failed assertion is logged and does not throw.
/// </summary>
public static class Diagnostics
{
    public static void Assert(bool condition)
    {
        Assert(condition, "Assertion failed.");
    }

    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            LogError(message);
        }
    }

    public static void LogError(string message)
    {
        Console.Error.WriteLine("Error: " + message);
    }

    public static void LogError(string message, string detail)
    {
        LogError(message + " " + detail);
    }

    public static void LogWarning(string message, string detail)
    {
        Console.Error.WriteLine("Warning: " + message + " " + detail);
    }
}
