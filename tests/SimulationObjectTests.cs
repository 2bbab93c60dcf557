/*
 * Exercises trees of SimulationObjects. Each object holds descriptors that contribute properties
 * and modifiers, and modifiers reach other objects through tag paths. RefreshProperties on an
 * object recomputes values for it and the objects below it. Trees come either from Descriptors.xml
 * through TestData.BuildTree (empire > fleet > ship) or inline through the Descriptor, Modifier,
 * IsBase and Positive helpers, and values are read after a refresh. The rules covered are path
 * matching up and down the tree, priority and operation order, dependency ordering and cycle
 * refusal, compound aggregation, bounds and base values, descriptor removal, cloning, and lookup
 * by descriptor type.
 */
using System.Collections.Generic;
using Xunit;
using Operation = SimulationObjectPropertyModifierDescriptor.OperationTypes;
using PropertyFlags = SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField;

public class SimulationObjectTests
{
    [Fact]
    public void TreeFromDescriptorsRefreshesWithModifiersAcrossIt()
    {
        SimulationObject empire = TestData.BuildTree(TestData.LoadDescriptors());
        SimulationObject fleet = empire.Objects[0];
        SimulationObject ship = fleet.Objects[0];

        // Root (+5 from the ship), parent ($(Speed) from the fleet) and ancestor (+1 from the ship).
        Assert.Equal(105f, empire.GetPropertyValue("Money"));
        // Base 10 plus the fleet's Speed of 12 read through $(Speed), plus the ship's +1.
        Assert.Equal(10f + 12f + 1f, empire.GetPropertyValue("Tax"));
        // Children (+2 from the empire) and a compound sum of the ships' health.
        Assert.Equal(12f, fleet.GetPropertyValue("Speed"));
        Assert.Equal(15f, fleet.GetPropertyValue("Health"));
        // Binary modifier: Attack * Health.
        Assert.Equal(30f, ship.GetPropertyValue("Power"));
    }

    [Fact]
    public void PathQueriesFindObjectsUpAndDownTheTree()
    {
        SimulationObject empire = TestData.BuildTree(TestData.LoadDescriptors());
        SimulationObject fleet = empire.Objects[0];
        SimulationObject ship = fleet.Objects[0];
        // Escort is a second ShipA object directly under the empire, so a path matching at any
        // depth now finds two ShipA objects.
        empire.AddObject(new SimulationObject("Escort", TestData.LoadDescriptors().GetValue("ShipA")));
        // Adds the tag Rich to the empire through a descriptor of type Wealth.
        empire.AddDescriptor(new SimulationObjectDescriptor("Rich", "Wealth"));

        // Segments must match tags in order from the root downward; reversing fleet and ship
        // fails.
        Assert.True(new SimulationObjectPropertyPath("EmpireX/FleetA/ShipA").CheckValidity(empire));
        Assert.False(new SimulationObjectPropertyPath("EmpireX/ShipA/FleetA").CheckValidity(empire));
        // The empty segment between the slashes matches at any depth, here the fleet's ship and
        // Escort.
        Assert.Equal(2, new SimulationObjectPropertyPath("EmpireX//ShipA").CountValidatedObjects(empire));
        // A comma-separated segment needs every listed tag on one object, and a space after the
        // comma is tolerated.
        Assert.Equal(1, new SimulationObjectPropertyPath("EmpireX,Rich/FleetA").CountValidatedObjects(empire));
        Assert.Equal(1, new SimulationObjectPropertyPath("EmpireX, Rich/FleetA").CountValidatedObjects(empire));
        Assert.Equal(0, new SimulationObjectPropertyPath("EmpireX,Poor/FleetA").CountValidatedObjects(empire));
        // From the ship, ../EmpireX reaches the grandparent, while ./ only looks at the direct
        // parent: it finds FleetA but not EmpireX.
        Assert.Same(empire, new SimulationObjectPropertyPath("../EmpireX").GetFirstValidatedObject(ship));
        Assert.Same(fleet, new SimulationObjectPropertyPath(".../EmpireX/FleetA").GetFirstValidatedObject(ship));
        Assert.Same(fleet, new SimulationObjectPropertyPath("./FleetA").GetFirstValidatedObject(ship));
        Assert.Null(new SimulationObjectPropertyPath("./EmpireX").GetFirstValidatedObject(ship));

        SimulationObjectPropertyPath path = new SimulationObjectPropertyPath("../Hero,Unit/FleetA");
        // Contains accepts part of a tag, as Her in Hero; ContainsAt needs a whole tag at the
        // position, and a position past the end gives false rather than an exception.
        Assert.True(path.Contains("Her"));
        Assert.True(path.ContainsAt("Unit", 1));
        Assert.False(path.ContainsAt("Her", 1));
        Assert.False(path.ContainsAt("Unit", 5));

        // A descriptor whose name only ends another's tag neither adds nor takes that one's modifiers.
        SimulationObject tower = new SimulationObject("Tower", Descriptor("Hull", new SimulationObjectPropertyDescriptor("Armor", 10f)));
        // The modifier's path names the ArmorPlating tag, which the tower now carries, so Armor
        // becomes 10 + 5 = 15.
        tower.AddDescriptor(Descriptor("ArmorPlating", Modifier("ArmorPlating", "Armor", "5", Operation.Addition)));
        SimulationObjectDescriptor plating = Descriptor("Plating");
        tower.AddDescriptor(plating);
        tower.RefreshProperties();
        Assert.Equal(15f, tower.GetPropertyValue("Armor"));
        // Removing Plating leaves ArmorPlating's modifier in place, so Armor stays 15.
        tower.RemoveDescriptor(plating);
        tower.RefreshProperties();
        Assert.Equal(15f, tower.GetPropertyValue("Armor"));
    }

    [Fact]
    public void InterpreterContextEvaluatesSequencesAgainstTheObject()
    {
        SimulationObject ship = TestData.BuildTree(TestData.LoadDescriptors()).Objects[0].Objects[0];
        InterpreterContext context = new InterpreterContext(ship);
        // Register binds a literal value to a sequence, which later expressions can use as if it
        // were a property.
        context.Register("$(Variation)", "B");

        Assert.Equal(15f, context.Evaluate("$(Health)"));
        // A path before the colon picks the object, and the name after it picks the property; an
        // empty path, as in $(:Power), means the context's own object.
        Assert.Equal(105f, context.Evaluate("$(../EmpireX:Money)"));
        Assert.Equal(30f, context.Evaluate("$(:Power)"));
        Assert.Equal("A", context.Evaluate("$(Ship)"));
        // A path with no property evaluates to whether it matches anything, as a bool.
        Assert.Equal(true, context.Evaluate("$(./FleetA)"));
        Assert.Equal(false, context.Evaluate("$(./EmpireX)"));
        // count() gives how many objects the path matches.
        Assert.Equal(1, context.Evaluate("count(../EmpireX/FleetA)"));
        // Sequences inside text are replaced in place, and the result is a string; Health 15
        // prints without decimals.
        Assert.Equal("Hull15 in 1 fleet", context.Evaluate("Hull$(Health) in count(./FleetA) fleet"));
        Assert.Equal("HullB", context.Evaluate("Hull$(Variation)"));
        // A null expression returns the given fallback.
        Assert.Equal("fallback", context.Evaluate(null, "fallback"));
    }

    [Fact]
    public void RootModifiersFollowTheObjectAsItIsAttachedAndDetached()
    {
        // Money after AttachDetach's seven steps. With ./ the +5 counts only in the fourth step,
        // when the ship sits directly under the empire; with ../ and .../ it counts whenever the
        // empire is an ancestor. The fifth step's 100 shows that adding the ship to the empire
        // took it out of the fleet.
        Assert.Equal(new float[] { 105, 100, 105, 105, 100, 106, 105 }, AttachDetach(".../EmpireX"));
        Assert.Equal(new float[] { 105, 100, 105, 105, 100, 106, 105 }, AttachDetach("../EmpireX"));
        Assert.Equal(new float[] { 100, 100, 100, 105, 100, 101, 100 }, AttachDetach("./EmpireX"));
    }

    [Fact]
    public void ModifiersRunInPriorityThenOperationOrder()
    {
        SimulationObjectDescriptor descriptor = Descriptor("Unit", new SimulationObjectPropertyDescriptor("Value", 10f),
            Modifier("Unit", "Value", "5", Operation.Addition),
            Modifier("Unit", "Value", "0.5", Operation.Percent),
            Modifier("Unit", "Value", "4", Operation.Division),
            Modifier("Unit", "Value", "2", Operation.Multiplication),
            Modifier("Unit", "Value", "3", Operation.Soustraction));
        SimulationObject unit = new SimulationObject("Unit", descriptor);
        unit.RefreshProperties();
        // ((10 + 5 - 3) * 2 / 4) = 6, then 50 % of 6.
        Assert.Equal(9f, unit.GetPropertyValue("Value"));

        // A higher Priority runs later; a new object is built from the edited descriptor before
        // refreshing.
        descriptor.PropertyModifierDescriptors[0].Priority = 1f;
        unit = new SimulationObject("Unit", descriptor);
        unit.RefreshProperties();
        // ((10 - 3) * 2 / 4) = 3.5, 50 % of it, then + 5.
        Assert.Equal(10.25f, unit.GetPropertyValue("Value"));

        // Percents add fractions of one base: 100 + 10 + 10, also where decimals are written with a comma.
        TestData.UnderCommaDecimalCulture(() => unit = new SimulationObject("Unit", Descriptor("Unit", new SimulationObjectPropertyDescriptor("Value", 100f),
            Modifier("Unit", "Value", "0.1", Operation.Percent), Modifier("Unit", "Value", "0.1", Operation.Percent))));
        unit.RefreshProperties();
        Assert.Equal(120f, unit.GetPropertyValue("Value"));
    }

    [Fact]
    public void OneRefreshComputesEachPropertyAfterEveryPropertyItBindsTo()
    {
        // The any-depth path from the realm reaches the pikeman: Attack becomes 4 + 1 = 5. The
        // binary modifier then adds Attack × Health = 5 × 30 to Strength's 0, giving 150, only if
        // Attack was modified first.
        SimulationObject realm = new SimulationObject("Realm", Descriptor("RealmNorth", Modifier("RealmNorth//UnitPikeman", "Attack", "1", Operation.Addition)));
        SimulationObject pikeman = new SimulationObject("Pikeman", Descriptor("UnitPikeman",
            new SimulationObjectPropertyDescriptor("Attack", 4f), new SimulationObjectPropertyDescriptor("Health", 30f, 0f, 40f),
            new SimulationObjectPropertyDescriptor("Strength", 0f), new SimulationObjectPropertyDescriptor("Range", 1f),
            new SimulationObjectPropertyBinaryModifierDescriptor("UnitPikeman", "Strength", "$(Attack)", "$(Health)", Operation.Multiplication, Operation.Addition)));
        realm.AddObject(pikeman);
        realm.RefreshProperties();
        Assert.Equal(150f, pikeman.GetPropertyValue("Strength"));

        // Dp reads P, which reads Q: the dependant moves along behind P.
        SimulationObject chain = new SimulationObject("Chain", Descriptor("Chain",
            new SimulationObjectPropertyDescriptor("Dp", 0f), new SimulationObjectPropertyDescriptor("Q", 5f), new SimulationObjectPropertyDescriptor("P", 1f),
            Modifier("Chain", "Dp", "$(P)", Operation.Addition), Modifier("Chain", "P", "$(Q)", Operation.Addition)));
        chain.RefreshProperties();
        Assert.Equal(6f, chain.GetPropertyValue("Dp"));

        // Q reading Dp would close a cycle: that modifier is refused and logged.
        string errors = TestData.CaptureErrors(() => chain.AddDescriptor(Descriptor("Loop", Modifier("Chain", "Q", "$(Dp)", Operation.Addition))));
        chain.RefreshProperties();
        Assert.Contains("cyclic reference", errors);
        // The refused modifier never applies, so Q keeps its base 5.
        Assert.Equal(5f, chain.GetPropertyValue("Q"));
    }

    [Fact]
    public void CompoundPropertiesSumMinimumOrMaximumTheirChildren()
    {
        SimulationObjectPropertyDescriptor sum = new SimulationObjectPropertyDescriptor("Sum", 0f) { Flags = PropertyFlags.Compound };
        SimulationObjectPropertyDescriptor minimum = new SimulationObjectPropertyDescriptor("Minimum", 0f) { Flags = PropertyFlags.CompoundMinimum };
        SimulationObjectPropertyDescriptor maximum = new SimulationObjectPropertyDescriptor("Maximum", 0f) { Flags = PropertyFlags.CompoundMaximum };
        SimulationObject fleet = new SimulationObject("Fleet", Descriptor("Fleet", sum, minimum, maximum));
        foreach (float value in new[] { 2f, 5f, 3f })
        {
            // Each ship carries properties with the fleet's names; the fleet's flags decide how
            // their values 2, 5 and 3 combine.
            fleet.AddObject(new SimulationObject("Ship", Descriptor("Ship",
                new SimulationObjectPropertyDescriptor("Sum", value), new SimulationObjectPropertyDescriptor("Minimum", value), new SimulationObjectPropertyDescriptor("Maximum", value))));
        }

        fleet.RefreshProperties();

        // Sum 2 + 5 + 3 = 10, minimum 2, maximum 5.
        Assert.Equal(10f, fleet.GetPropertyValue("Sum"));
        Assert.Equal(2f, fleet.GetPropertyValue("Minimum"));
        Assert.Equal(5f, fleet.GetPropertyValue("Maximum"));
    }

    [Fact]
    public void PermanentBaseBoundsAndPositiveOnlyRules()
    {
        // Arguments read as name, base, then optional minimum, maximum and flags.
        SimulationObject unit = new SimulationObject("Unit", Descriptor("Unit",
            new SimulationObjectPropertyDescriptor("Stock", 1f, 0f, float.MaxValue, PropertyFlags.Permanent),
            new SimulationObjectPropertyDescriptor("Armor", 10f, 0f, 20f),
            new SimulationObjectPropertyDescriptor("Debt", -5f, float.MinValue),
            new SimulationObjectPropertyDescriptor("Shield", 15f, 0f),
            new SimulationObjectPropertyDescriptor("Morale", 0f, 1f),
            Modifier("Unit", "Stock", "2", Operation.Addition),
            IsBase(Modifier("Unit", "Armor", "5", Operation.Addition)),
            Modifier("Unit", "Armor", "100", Operation.Addition),
            Positive(Modifier("Unit", "Debt", "10", Operation.Addition)),
            Modifier("Unit", "Shield", "30", Operation.Soustraction)));

        // Stock: each UpdateProperties folds the +2 into the permanent value, giving 1 + 2 + 2 =
        // 5, and the refresh adds no third +2.
        unit.UpdateProperties();
        unit.UpdateProperties();
        unit.RefreshProperties();

        Assert.Equal(5f, unit.GetPropertyValue("Stock"));
        // Armor: the IsBase +5 raises the base once to 15 despite three passes; +100 gives 115,
        // clamped to the maximum 20.
        Assert.Equal(20f, unit.GetPropertyValue("Armor"));
        Assert.Equal(15f, unit.GetPropertyBaseValue("Armor"));
        // Debt stays -5 with its ValueMustBePositive +10 modifier.
        Assert.Equal(-5f, unit.GetPropertyValue("Debt"));
        // Shield 15 − 30 = −15, clamped to the minimum 0; Morale's base 0 is raised to its minimum
        // 1.
        Assert.Equal(0f, unit.GetPropertyValue("Shield"));
        Assert.Equal(1f, unit.GetPropertyValue("Morale"));
    }

    [Fact]
    public void RemoveDescriptorTakesBackItsPropertiesModifiersAndTag()
    {
        SimulationObject empire = TestData.BuildTree(TestData.LoadDescriptors());
        SimulationObject fleet = empire.Objects[0];
        SimulationObjectDescriptor fleetA = fleet.Descriptors[0];

        // Removing FleetA takes back its Speed property, the $(Speed) modifier on Tax and its tag;
        // Tax drops to 10 + 1.
        fleet.RemoveDescriptor(fleetA);
        empire.RefreshProperties();

        Assert.Null(fleet.GetProperty("Speed"));
        Assert.Equal(10f + 1f, empire.GetPropertyValue("Tax"));
        Assert.False(fleet.Tags.Contains("FleetA"));
    }

    [Fact]
    public void CloneCopiesDescriptorsBaseValuesAndChildren()
    {
        SimulationObject empire = TestData.BuildTree(TestData.LoadDescriptors());
        // The base is set on the original before cloning, so the clone starts from 50.
        empire.SetPropertyBaseValue("Money", 50f);

        SimulationObject clone = empire.Clone();
        clone.RefreshProperties();
        // Setting the base after the refresh does not change the computed value: it stays 50 + 5 =
        // 55 until the next refresh, and the original keeps its own base.
        clone.SetPropertyBaseValue("Money", 0f);

        Assert.Equal(30f, clone.Objects[0].Objects[0].GetPropertyValue("Power"));
        Assert.Equal(55f, clone.GetPropertyValue("Money"));
        Assert.Equal(50f, empire.GetPropertyBaseValue("Money"));

        // IsBase modifiers count once in the clone too.
        SimulationObject tower = new SimulationObject("Tower", Descriptor("BuildingTower", new SimulationObjectPropertyDescriptor("Armor", 10f),
            IsBase(Modifier("BuildingTower", "Armor", "5", Operation.Addition)), Modifier("BuildingTower", "Armor", "2", Operation.Multiplication)));
        SimulationObject towerClone = tower.Clone();
        towerClone.RefreshProperties();
        // (10 + 5) × 2 = 30; counting the IsBase +5 twice would give 40.
        Assert.Equal(30f, towerClone.GetPropertyValue("Armor"));
    }

    [Fact]
    public void DescriptorsAreFoundByTypeAndOutputPropertiesListed()
    {
        SimulationObjectPropertyDescriptor level = new SimulationObjectPropertyDescriptor("Level", 1f, 0f, float.MaxValue, PropertyFlags.Output);
        SimulationObject hero = new SimulationObject("Hero", Descriptor("ClassMage", level));
        hero.AddDescriptor(new SimulationObjectDescriptor("Cls", "Class"));
        // The Descriptor helper gives type Test, so the type is changed to Class here.
        hero.Descriptors[0].Type = "Class";

        // The single-descriptor lookups return the first Class descriptor; the plural ones return
        // both.
        Assert.Same(hero.Descriptors[0], hero.GetDescriptorFromType("Class"));
        Assert.Equal("ClassMage", hero.GetDescriptorNameFromType("Class").ToString());
        Assert.Equal(2, hero.GetDescriptorNamesFromType("Class").Length);
        // The short name drops the leading type, turning ClassMage into Mage; Cls does not start
        // with Class and is kept whole.
        Assert.Equal("Mage", hero.GetDescriptorShortNameFromType("Class"));
        Assert.Equal(new[] { "Mage", "Cls" }, hero.GetDescriptorShortNamesFromType("Class"));
        // Only Level carries the Output flag.
        Assert.Equal("Level", hero.GetOutputProperties()[0].Name.ToString());

        hero.RemoveDescriptorsByType("Class");
        Assert.Empty(hero.Descriptors);
    }

    /// <summary>
    /// Moves a ship whose descriptor adds 5 Money through the path given, and reads the empire's
    /// Money after each step.
    /// </summary>
    private static List<float> AttachDetach(string path)
    {
        SimulationObject empire = new SimulationObject("Empire", Descriptor("EmpireX", new SimulationObjectPropertyDescriptor("Money", 100f)));
        SimulationObject fleet = new SimulationObject("Fleet", Descriptor("FleetA"));
        // Only this modifier's path changes between runs; the bonus below always uses .../EmpireX
        // and adds 1.
        SimulationObject ship = new SimulationObject("Ship", Descriptor("ShipA", Modifier(path, "Money", "5", Operation.Addition)));
        SimulationObjectDescriptor bonus = Descriptor("ShipBonus", Modifier(".../EmpireX", "Money", "1", Operation.Addition));
        empire.AddObject(fleet);
        List<float> money = new List<float>();
        // Every step refreshes from the empire before reading Money, so each entry reflects the
        // tree right after that action.
        System.Action<System.Action> step = action =>
        {
            action();
            empire.RefreshProperties();
            money.Add(empire.GetPropertyValue("Money"));
        };

        step(() => fleet.AddObject(ship));
        step(() => fleet.RemoveObject(ship));
        step(() => fleet.AddObject(ship));
        step(() => empire.AddObject(ship));
        step(() => empire.RemoveObject(ship));
        step(() => { fleet.AddObject(ship); ship.AddDescriptor(bonus); });
        step(() => ship.RemoveDescriptor(bonus));
        return money;
    }

    /// <summary>
    /// Every descriptor made here has type Test. A part that is not a property descriptor is cast
    /// to a modifier, so binary modifiers join that list, and any other type throws
    /// InvalidCastException.
    /// </summary>
    private static SimulationObjectDescriptor Descriptor(string name, params object[] parts)
    {
        SimulationObjectDescriptor descriptor = new SimulationObjectDescriptor(name, "Test");
        foreach (object part in parts)
        {
            if (part is SimulationObjectPropertyDescriptor)
            {
                descriptor.PropertyDescriptors.Add((SimulationObjectPropertyDescriptor)part);
            }
            else
            {
                descriptor.PropertyModifierDescriptors.Add((SimulationObjectPropertyModifierDescriptor)part);
            }
        }

        return descriptor;
    }

    private static SimulationObjectPropertyModifierDescriptor Modifier(string path, string target, string value, Operation operation)
    {
        return new SimulationObjectPropertyModifierDescriptor(path, target, value, operation);
    }

    /// <summary>
    /// Sets the flag on the modifier and returns it for use inline in a Descriptor call.
    /// </summary>
    private static SimulationObjectPropertyModifierDescriptor IsBase(SimulationObjectPropertyModifierDescriptor modifier)
    {
        modifier.IsBase = true;
        return modifier;
    }

    private static SimulationObjectPropertyModifierDescriptor Positive(SimulationObjectPropertyModifierDescriptor modifier)
    {
        modifier.ValueMustBePositive = true;
        return modifier;
    }
}
