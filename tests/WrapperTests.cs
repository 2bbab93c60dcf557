/*
 * Tests for the simulation object wrapper. They check that its XML round trip survives a
 * comma-decimal culture, that its change events fire in order and stop while notification is off,
 * and that unknown descriptor names are dropped on load. Each test first calls Register, so the
 * datatable that loading resolves descriptor names against holds the two extra hulls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

public class WrapperTests
{
    [Fact]
    public void WrapperSavesAndLoadsThroughTheRegisteredDatatable()
    {
        Datatable<SimulationObjectDescriptor> datatable = Register();
        SimulationObjectWrapper wrapper = new SimulationObjectWrapper { SimulationObject = new SimulationObject("Frigate", datatable.GetValue("ShipA")) };
        // The swap adds HullHeavy to the ShipA descriptor the object was built with. The second
        // assertion below reads HullHeavy's Armor of 30.
        wrapper.SwapDescriptor(datatable.GetValue("HullHeavy"));
        wrapper.SetPropertyBaseValue("Health", 40.5f);

        // Saved where decimals are written with a comma, loaded where they are not.
        string xml = null;
        TestData.UnderCommaDecimalCulture(() => xml = Write(wrapper.WriteXml));

        // The target wrapper gets the same descriptors first, so loading only has to restore the
        // saved Health base value.
        SimulationObjectWrapper loaded = new SimulationObjectWrapper { SimulationObject = new SimulationObject("Frigate", datatable.GetValue("ShipA")) };
        loaded.SwapDescriptor(datatable.GetValue("HullHeavy"));
        Read(loaded, xml);
        loaded.RefreshProperties();
        Assert.Equal(40.5f, loaded.GetPropertyValue("Health"));
        Assert.Equal(30f, loaded.GetPropertyValue("Armor"));

        // A wrapper with no simulation object gets one built from the XML: name, descriptors in
        // saved order, and the Health value.
        SimulationObjectWrapper empty = new SimulationObjectWrapper();
        Read(empty, xml);
        Assert.Equal("Frigate", empty.SimulationObject.Name.ToString());
        Assert.Equal(new[] { "ShipA", "HullHeavy" }, empty.SimulationObject.Descriptors.Select(descriptor => descriptor.Name.ToString()));
        empty.RefreshProperties();
        Assert.Equal(40.5f, empty.GetPropertyValue("Health"));
        // The wrapper's own output is a Simulation element. WriteOuterXml wraps it in the given
        // element name plus a Class attribute.
        Assert.StartsWith("<Ship Class=\"SimulationObjectWrapper\"><Simulation Name=\"Frigate\">", Write(writer => wrapper.WriteOuterXml(writer, "Ship")));
    }

    [Fact]
    public void EventsFireAsTheWrapperChangesUnlessNotificationIsOff()
    {
        Datatable<SimulationObjectDescriptor> datatable = Register();
        SimulationObjectWrapper wrapper = new SimulationObjectWrapper { SimulationObject = new SimulationObject("Frigate") };
        List<string> events = new List<string>();
        wrapper.PropertyChanged += (sender, e) => events.Add("changed " + e.Property.Name);
        wrapper.PropertiesRefreshed += sender => events.Add("refreshed");
        // A descriptor element is logged by name. Anything else, including a null element, leaves
        // just the action and a trailing space, as in "Remove ".
        wrapper.DescriptorCollectionChanged += (sender, e) => events.Add(e.Action + " " + (e.Element as SimulationObjectDescriptor)?.Name);

        wrapper.AddDescriptor(datatable.GetValue("ShipA"));
        wrapper.SwapDescriptor(datatable.GetValue("HullHeavy"));
        // Each swap is logged as Refresh with the incoming hull, not as an Add.
        wrapper.SwapDescriptor(datatable.GetValue("HullLight"));
        wrapper.SetPropertyBaseValue("Health", 20f);
        wrapper.RefreshProperties();
        // RefreshLocalProperties(true) raises a second "refreshed".
        wrapper.RefreshLocalProperties(true);
        wrapper.CanNotifyChange = false;
        // While notification is off, none of these three calls logs an event. The base value and
        // the removal still take effect, as the final asserts show.
        wrapper.SetPropertyBaseValue("Health", 25f);
        wrapper.RemoveDescriptor(datatable.GetValue("HullLight"));
        wrapper.RefreshLocalProperties();
        wrapper.CanNotifyChange = true;
        wrapper.AddDescriptor(datatable.GetValue("HullHeavy"));
        // A second add of the same hull is logged again. RemoveDescriptorsByName then clears both
        // copies, leaving only ShipA.
        wrapper.AddDescriptor(datatable.GetValue("HullHeavy"));
        wrapper.RemoveDescriptorsByName("HullHeavy");

        Assert.Equal(new[] { "Add ShipA", "Refresh HullHeavy", "Refresh HullLight", "changed Health", "refreshed", "refreshed", "Add HullHeavy", "Add HullHeavy", "Remove " }, events);
        Assert.Equal(new[] { "ShipA" }, wrapper.SimulationObject.Descriptors.Select(descriptor => descriptor.Name.ToString()));
        Assert.Equal(25f, wrapper.GetPropertyValue("Health"));
    }

    [Fact]
    public void ADescriptorNameTheDatatableLacksIsSkippedOnLoad()
    {
        Register();
        SimulationObjectWrapper wrapper = new SimulationObjectWrapper();

        // HullGhost is not in the registered datatable, so only HullLight survives.
        Read(wrapper, "<Simulation Name=\"Frigate\"><Properties /><Descriptors><Descriptor Name=\"HullGhost\" /><Descriptor Name=\"HullLight\" /></Descriptors></Simulation>");

        Assert.Equal("HullLight", wrapper.SimulationObject.Descriptors.Single().Name.ToString());
    }

    /// <summary>
    /// Registers the descriptors of the data file with two serializable hulls added.
    /// </summary>
    private static Datatable<SimulationObjectDescriptor> Register()
    {
        Datatable<SimulationObjectDescriptor> datatable = TestData.LoadDescriptors();
        // The hulls are added on top of the data file's descriptors before registering, so name
        // lookups during ReadXml can find them.
        datatable.Deserialize(new[] { Hull("HullHeavy", 30f), Hull("HullLight", 10f) });
        _Datatables.Register(datatable);
        return datatable;
    }

    private static SimulationObjectDescriptor Hull(string name, float armor)
    {
        // Each hull carries a single Armor property descriptor with the given value.
        SimulationObjectDescriptor hull = new SimulationObjectDescriptor(name, "Hull") { Serializable = true };
        hull.PropertyDescriptors.Add(new SimulationObjectPropertyDescriptor("Armor", armor));
        return hull;
    }

    private static string Write(System.Action<XmlWriter> write)
    {
        StringBuilder text = new StringBuilder();
        // The XML declaration is omitted, so the output starts at the root element, which the
        // StartsWith assertion relies on.
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            write(writer);
        }

        return text.ToString();
    }

    private static void Read(SimulationObjectWrapper wrapper, string xml)
    {
        using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
        {
            wrapper.ReadXml(reader);
        }
    }
}
