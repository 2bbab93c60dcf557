using System.Collections.Generic;

/// <summary>
/// The datatables the game has loaded, found again by the kind of table a reader asks for.
/// </summary>
public static class _Datatables
{
    /// <summary>
    /// Registers a datatable the game has loaded; a later one is found before an earlier one.
    /// </summary>
    /// <param name="datatable">The loaded datatable.</param>
    public static void Register(object datatable)
    {
        datatables.Insert(0, datatable);
    }

    /// <summary>
    /// Gets the loaded datatable that is a <typeparamref name="T"/>.
    /// </summary>
    /// <returns>The datatable, or null when none is loaded.</returns>
    public static T GetDatatable<T>() where T : class
    {
        foreach (object datatable in datatables)
        {
            if (datatable is T)
            {
                return (T)datatable;
            }
        }

        return null;
    }

    private static List<object> datatables = new List<object>();
}
