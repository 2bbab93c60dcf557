using System.Collections.Generic;

/// <summary>
/// The set of tags of a simulation object, which path tokens are matched against. A tag is held
/// once however often it is added.
/// </summary>
public class Tags
{
    public void AddTag(StaticString tag)
    {
        tags.Add(tag);
    }

    public void RemoveTag(StaticString tag)
    {
        tags.Remove(tag);
    }

    public bool Contains(StaticString tag)
    {
        return tags.Contains(tag);
    }

    private HashSet<StaticString> tags = new HashSet<StaticString>();
}
