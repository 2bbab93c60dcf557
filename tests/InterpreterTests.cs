/*
 * Checks Interpreter end to end: compiling to postfix, evaluating against the ship that
 * ShipContext builds, precedence, number against text equality, malformed input, and conditions
 * deciding which nodes a traversal builds.
 */
using System;
using UnityEngine;
using Xunit;

public class InterpreterTests
{
    [Fact]
    public void InfixTransformGivesPostfixTokensThatExecuteEvaluates()
    {
        string[] tokens = Interpreter.InfixTransform("$(Health) > 5 && count(../EmpireY) == 1");

        // > outranks &&, so it is popped when && arrives, while == stays above && until the end.
        Assert.Equal(new[] { "$(Health)", "5", ">", "count(../EmpireY)", "1", "==", "&&" }, tokens);
        Assert.Equal(true, Interpreter.Execute(tokens, ShipContext()));
    }

    [Fact]
    public void ConditionsGateNodesInATraversal()
    {
        MappingTests.PutAssets(true);
        // Broken's condition leaves a parenthesis open and Weak's asks for Health above 50; only
        // Healthy is expected, with no child.
        XmlGameObjectNode broken = new XmlGameObjectNode { Name = "Broken", Prefab = "Ships/Part", Condition = "(1 + 2" };
        XmlGameObjectNode weak = new XmlGameObjectNode { Name = "Weak", Prefab = "Ships/Part", Condition = "$(Health) > 50" };
        XmlGameObjectNode healthy = new XmlGameObjectNode { Name = "Healthy", Prefab = "Ships/Part", Condition = "$(Health) > 5", Nodes = new XmlNode[] { weak } };

        GameObject built = MappingTests.Traverse(new XmlNode[] { broken, healthy });

        Assert.Equal("Healthy", built.name);
        Assert.Equal(0, built.transform.childCount);
    }

    [Fact]
    public void PrecedenceAndParenthesesDecideTheOrder()
    {
        // With Health 15, 15 + 1 * 2 is 17 because * binds tighter; 8 - 4 - 1 is 3 because equal
        // precedence pops the earlier operator first; in 1 < 2 == 2 > 1 both comparisons run first
        // and the two bools compare equal as text.
        Assert.Equal(false, Run("!($(Health) < 20)"));
        Assert.Equal(true, Run("($(Health) + 5) * 2 == 40"));
        Assert.Equal(17f, Run("$(Health) + 1 * 2"));
        Assert.Equal(3f, Run("8 - 4 - 1"));
        Assert.Equal(true, Run("1 < 2 == 2 > 1"));
        Assert.Equal(true, Run("true || false && false"));
        Assert.Equal(false, Run("$(Ship) != A || 1 > 2"));
    }

    [Fact]
    public void NumbersCompareAsNumbersAndAnythingElseAsText()
    {
        Assert.Equal(true, Run("$(Ship) == A"));
        Assert.Equal(false, Run("$(Ship) == B"));
        // 15.0 parses to the float 15, and two numbers compare numerically.
        Assert.Equal(true, Run("$(Health) == 15.0"));
        Assert.Equal(true, Run("count(../EmpireY) == 1"));
    }

    [Fact]
    public void MalformedConditionsThrowAndNoTokensGiveFalse()
    {
        // Each fails a different check: a ( left at the end, a ) with no (, a missing last
        // operand, an operator at the start, two operands in a row, and = as an unknown symbol.
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("(1 + 2"));
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("1 + 2)"));
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("1 +"));
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("&& 1"));
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("1 2"));
        Assert.Throws<FormatException>(() => Interpreter.InfixTransform("1 = 2"));
        Assert.Equal(false, Interpreter.Execute(new string[0], ShipContext()));
    }

    private static object Run(string condition)
    {
        return Interpreter.Execute(Interpreter.InfixTransform(condition), ShipContext());
    }

    /// <summary>
    /// A ship of descriptor ShipA (type Ship, Health 15) inside an object tagged EmpireY.
    /// </summary>
    private static InterpreterContext ShipContext()
    {
        // The parent is built from descriptor EmpireY, which count(../EmpireY) is expected to find
        // once.
        SimulationObjectDescriptor descriptor = new SimulationObjectDescriptor("ShipA", "Ship");
        descriptor.PropertyDescriptors.Add(new SimulationObjectPropertyDescriptor("Health", 15f));
        SimulationObject ship = new SimulationObject("Ship", descriptor);
        new SimulationObject("Empire", new SimulationObjectDescriptor("EmpireY", "Empire")).AddObject(ship);
        ship.RefreshProperties();
        return new InterpreterContext(ship);
    }
}
