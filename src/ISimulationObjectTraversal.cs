/// <summary>
/// What the traversal add-ins see of the traversal that calls them.
/// </summary>
public interface ISimulationObjectTraversal
{
    InterpreterContext InterpreterContext { get; }
}
