/// <summary>
/// An element of a datatable, keyed by its name.
/// </summary>
public interface IDatatableElement
{
    StaticString Name { get; set; }
}
