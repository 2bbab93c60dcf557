using System;
using System.IO;
using System.Linq;
using Xunit;

public class DatatableTests
{
    [Fact]
    public void DescriptorFileLoadsAndBuildsARefreshedObject()
    {
        Datatable<SimulationObjectDescriptor> datatable = new Datatable<SimulationObjectDescriptor>();

        SimulationObjectDescriptor[] read = datatable.Deserialize(TestData.PathOf("Descriptors.xml"));

        Assert.Equal(3, read.Length);
        Assert.Equal(3, datatable.GetValues().Length);
        Assert.True(datatable.Contains("FleetA"));
        Assert.Null(datatable.GetValue("FleetB"));
        SimulationObjectDescriptor ship;
        Assert.True(datatable.TryGetValue("ShipA", out ship));
        Assert.IsType<SimulationObjectPropertyBinaryModifierDescriptor>(ship.PropertyModifierDescriptors[2]);
        SimulationObject shipObject = new SimulationObject("Ship", ship);
        shipObject.RefreshProperties();
        Assert.Equal(30f, shipObject.GetPropertyValue("Power"));
    }
}
