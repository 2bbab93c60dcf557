/*
 * Checks Datatable and DocumentDatatable: loading from paths and TextAssets, lookups by name, the
 * Set.xml copy kept for text assets, a write and read round trip, elements found anywhere in a
 * document, nameless and duplicate elements, and a missing file. Results are compared as strings:
 * Describe gives the descriptors' XML sorted by name and Values flattens a built object tree.
 * Tests that write files use GUID-suffixed names and delete what they create.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class DatatableTests
{
    [Fact]
    public void DescriptorFileLoadsAndBuildsARefreshedObject()
    {
        Datatable<SimulationObjectDescriptor> datatable = new Datatable<SimulationObjectDescriptor>();

        SimulationObjectDescriptor[] read = null;
        // Bounds read the same on a machine that writes decimals with a comma.
        TestData.UnderCommaDecimalCulture(() => read = datatable.Deserialize(TestData.PathOf("Descriptors.xml")));

        // Deserialize returns the elements it read, and all three are kept in the table.
        Assert.Equal(3, read.Length);
        Assert.Equal(3, datatable.GetValues().Length);
        Assert.True(datatable.Contains("FleetA"));
        // A name that is not in the table gives null from GetValue rather than an exception.
        Assert.Null(datatable.GetValue("FleetB"));
        SimulationObjectDescriptor ship;
        Assert.True(datatable.TryGetValue("ShipA", out ship));
        Assert.IsType<SimulationObjectPropertyBinaryModifierDescriptor>(ship.PropertyModifierDescriptors[2]);
        SimulationObject shipObject = new SimulationObject("Ship", ship);
        shipObject.RefreshProperties();
        Assert.Equal(30f, shipObject.GetPropertyValue("Power"));
        Assert.Equal(0.75f, shipObject.GetPropertyValue("Morale"));
    }

    [Fact]
    public void TextAssetsLoadIntoDatatablesAndDocumentDatatables()
    {
        // A GUID in the name keeps this asset's text unlike any earlier run's, since a text asset
        // already seen is read from its copy in Set.xml.
        string name = "AssetShip" + Guid.NewGuid().ToString("N");
        Datatable<SimulationObjectDescriptor> datatable = new Datatable<SimulationObjectDescriptor>();
        DocumentDatatable<LocalizationDatatableElement> localization = new DocumentDatatable<LocalizationDatatableElement>();

        datatable.Deserialize(new TextAsset("<Datatable><SimulationObjectDescriptor Name=\"" + name + "\" Type=\"Ship\" /></Datatable>"));
        localization.Deserialize(new TextAsset(File.ReadAllText(TestData.PathOf("Document.xml"))));

        Assert.Equal("Ship", datatable.GetValue(name).Type.ToString());
        Assert.Equal("Frigate", localization.GetValue("Ship.Title").Value.ToString());
    }

    [Fact]
    public void ATextAssetSeenBeforeIsReadFromItsSetXmlCopy()
    {
        string name = "AssetShip" + Guid.NewGuid().ToString("N");
        TextAsset asset = new TextAsset("<Datatable><SimulationObjectDescriptor Name=\"" + name + "\" Type=\"Ship\" /></Datatable>");
        new Datatable<SimulationObjectDescriptor>().Deserialize(asset);
        // Loading the asset once left its text in Set.xml in the working directory. The copy is
        // edited so its Type reads Copy; a second load of the unchanged asset giving Copy shows
        // the copy, not asset.text, is what is read.
        string set = File.ReadAllText("Set.xml");
        Assert.Contains(asset.text, set);
        File.WriteAllText("Set.xml", set.Replace(name + "\" Type=\"Ship\"", name + "\" Type=\"Copy\""));

        Datatable<SimulationObjectDescriptor> datatable = new Datatable<SimulationObjectDescriptor>();
        datatable.Deserialize(asset);

        Assert.Equal("Copy", datatable.GetValue(name).Type.ToString());
    }

    [Fact]
    public void SerializeWritesFilesThatDeserializeReadsBackTheSame()
    {
        Datatable<SimulationObjectDescriptor> datatable = TestData.LoadDescriptors();
        string unique = Guid.NewGuid().ToString("N");
        string folder = Path.Combine(Path.GetTempPath(), "Datatable" + unique);

        // One relative file in the working directory and one inside a folder that does not exist
        // yet; the Directory.Delete afterwards fails unless Serialize created that folder and the
        // file was removed from it.
        foreach (string path in new[] { "RoundTrip" + unique + ".xml", Path.Combine(folder, "Descriptors.xml") })
        {
            datatable.Serialize(path);
            Datatable<SimulationObjectDescriptor> copy = new Datatable<SimulationObjectDescriptor>();
            copy.Deserialize(path);
            File.Delete(path);

            // Describe sorts by SerializableName, so the tables compare equal whatever order the
            // files list their descriptors in.
            Assert.Equal(Describe(datatable), Describe(copy));
            SimulationObjectPropertyPath rootPath = copy.GetValue("ShipA").PropertyModifierDescriptors[0].Path;
            // The first modifier's path still splits into the tokens "..." and EmpireX after the
            // trip.
            Assert.Equal(".../EmpireX", rootPath[0] + "/" + rootPath[1]);
            // Trees built from the original and from the copy must also give the same property
            // values.
            Assert.Equal(Values(TestData.BuildTree(datatable)), Values(TestData.BuildTree(copy)));
        }

        Directory.Delete(folder);
    }

    [Fact]
    public void DocumentDatatablesFindTheirElementsAnywhereInADocument()
    {
        DocumentDatatable<LocalizationDatatableElement> localization = new DocumentDatatable<LocalizationDatatableElement>();
        DocumentDatatable<AIParametersDatatableElement> parameters = new DocumentDatatable<AIParametersDatatableElement>();

        // The same file gives two localization elements here and, read again, the AI parameter
        // elements.
        Assert.Equal(2, localization.Deserialize(TestData.PathOf("Document.xml")).Length);
        TestData.UnderCommaDecimalCulture(() => parameters.Deserialize(TestData.PathOf("Document.xml")));

        Assert.Equal("Frigate", localization.GetValue("Ship.Title").Value.ToString());
        // A nameless element takes its parent's Name.
        Assert.Equal("A small warship.", localization.GetValue("Ship.Description").Value.ToString());
        Assert.Equal(2.5f, parameters.GetValue("ShipA").GetAIParameter("Threat"));
        // Threat is read as 2.5 under a comma-decimal culture; Speed is expected to come back as
        // 0.
        Assert.Equal(0f, parameters.GetValue("ShipA").GetAIParameter("Speed"));
    }

    [Fact]
    public void NamelessElementsAreSkippedAndDuplicatesFollowIsSilent()
    {
        // One nameless descriptor, then two named ShipA with Type First and then Second.
        string path = TestData.WriteTemporary("<Datatable><SimulationObjectDescriptor Type=\"Ship\" />" +
            "<SimulationObjectDescriptor Name=\"ShipA\" Type=\"First\" /><SimulationObjectDescriptor Name=\"ShipA\" Type=\"Second\" /></Datatable>");
        Datatable<SimulationObjectDescriptor> silent = new Datatable<SimulationObjectDescriptor>();
        // With IsSilent left at its default the later ShipA replaces the first without a message;
        // set to false, the duplicate key is logged and the first stays.
        Datatable<SimulationObjectDescriptor> strict = new Datatable<SimulationObjectDescriptor> { IsSilent = false };

        string silentErrors = TestData.CaptureErrors(() => silent.Deserialize(path));
        string strictErrors = TestData.CaptureErrors(() => strict.Deserialize(path));
        File.Delete(path);

        Assert.Contains("The element has no name.", silentErrors);
        // The nameless element is skipped and the two ShipA entries leave one.
        Assert.Single(silent);
        Assert.Equal("Second", silent.GetValue("ShipA").Type.ToString());
        Assert.Contains("Key already exists : ShipA", strictErrors);
        Assert.Equal("First", strict.GetValue("ShipA").Type.ToString());
    }

    [Fact]
    public void AMissingFileIsLoggedAndGivesNull()
    {
        string path = Path.Combine(Path.GetTempPath(), "Missing" + Guid.NewGuid().ToString("N") + ".xml");
        // Starts non-null, so Assert.Null shows that Deserialize returned null for the missing
        // file.
        SimulationObjectDescriptor[] read = new SimulationObjectDescriptor[0];

        string errors = TestData.CaptureErrors(() => read = new Datatable<SimulationObjectDescriptor>().Deserialize(path));

        Assert.Null(read);
        Assert.Contains("cannot open the file with path : " + path, errors);
    }

    private static string Describe(Datatable<SimulationObjectDescriptor> datatable)
    {
        // Each descriptor is serialized in name order into one string, so two tables compare as
        // text.
        XmlSerializer serializer = new XmlSerializer(typeof(SimulationObjectDescriptor));
        StringWriter writer = new StringWriter();
        foreach (SimulationObjectDescriptor descriptor in datatable.GetValues().OrderBy(descriptor => descriptor.SerializableName))
        {
            serializer.Serialize(writer, descriptor);
        }

        return writer.ToString();
    }

    private static string Values(SimulationObject simulationObject)
    {
        // Gives Name:name=value,... followed by each child's own string after a space, depth
        // first.
        return simulationObject.Name + ":" + string.Join(",", simulationObject.Properties.Select(property => property.Name + "=" + property.Value)) +
            string.Concat(simulationObject.Objects.Select(child => " " + Values(child)));
    }
}
