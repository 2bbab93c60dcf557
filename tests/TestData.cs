using System;
using System.Globalization;
using System.IO;

/// <summary>
/// The test data files, the descriptor tree they describe, and the errors the library logs.
/// </summary>
public static class TestData
{
    public static string PathOf(string name)
    {
        return Path.Combine(AppContext.BaseDirectory, "Data", name);
    }

    public static Datatable<SimulationObjectDescriptor> LoadDescriptors()
    {
        Datatable<SimulationObjectDescriptor> datatable = new Datatable<SimulationObjectDescriptor>();
        datatable.Deserialize(PathOf("Descriptors.xml"));
        return datatable;
    }

    /// <summary>
    /// Builds empire > fleet > ship from the EmpireX, FleetA and ShipA descriptors and refreshes it.
    /// </summary>
    public static SimulationObject BuildTree(Datatable<SimulationObjectDescriptor> datatable)
    {
        SimulationObject empire = new SimulationObject("Empire", datatable.GetValue("EmpireX"));
        SimulationObject fleet = new SimulationObject("Fleet", datatable.GetValue("FleetA"));
        empire.AddObject(fleet);
        fleet.AddObject(new SimulationObject("Ship", datatable.GetValue("ShipA")));
        empire.RefreshProperties();
        return empire;
    }

    public static string CaptureErrors(Action action)
    {
        TextWriter standardError = Console.Error;
        StringWriter writer = new StringWriter();
        Console.SetError(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(standardError);
        }

        return writer.ToString();
    }

    public static string WriteTemporary(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Runs the action on a machine whose regional settings write decimals with a comma.
    /// </summary>
    public static void UnderCommaDecimalCulture(Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
