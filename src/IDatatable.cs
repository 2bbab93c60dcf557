/// <summary>
/// A datatable as its readers see it: elements looked up by name.
/// </summary>
/// <typeparam name="T">Element type.</typeparam>
public interface IDatatable<T>
{
    bool TryGetValue(string name, out T value);
}
