using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

/// <summary>
/// A path is a '/'-separated list of tokens that is walked against the object tree. "." moves up
/// one level, ".." climbs until the next token's tags match, and "..." jumps to the root. An empty
/// token matches at any depth, and any other token is a comma-separated tag list that must all be
/// present on the object.
/// </summary>
public class SimulationObjectPropertyPath
{
    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectPropertyPath"/> class.
    /// </summary>
    /// <param name="path">Path.</param>
    public SimulationObjectPropertyPath(string path)
    {
        ValidateString(ref path);
        // Split keeps empty tokens, so "a//b" yields "a", "", "b". The empty middle token is the
        // any-depth wildcard handled in CountDown and BubbleDown.
        tokens = path.Split('/');
        for (int i = 0; i < tokens.Length; ++i)
        {
            ValidateString(ref tokens[i]);
            if (i > 0)
            {
                tokens[i].Replace(".", string.Empty);
            }
        }
    }
    #endregion

    #region properties
    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <value>The parent.</value>
    public static string Parent
    {
        get { return ".";}
    }

    /// <summary>
    /// Gets the recursive parent.
    /// </summary>
    /// <value>The recursive parent.</value>
    public static string ParentRecursive
    {
        get { return "..";}
    }

    /// <summary>
    /// Gets the root.
    /// </summary>
    /// <value>The root.</value>
    public static string Root
    {
        get { return "...";}
    }

	/// <summary>
	/// Gets the length.
	/// </summary>
	/// <value>The length.</value>
    public int Length
    {
        get { return tokens.Length; }
    }

    /// <summary>
    /// Gets <see cref="SimulationObjectPropertyPath"/> at the specified index.
    /// </summary>
    /// <param name="index">Index.</param>
    public string this[int index]
    {
        get { return tokens[index]; }
    }
    #endregion

    #region methods
    /// <summary>
    /// Gives back the path it was made from, its tokens joined by '/'.
    /// </summary>
    public override string ToString()
    {
        return string.Join("/", tokens);
    }

    /// <summary>
    /// Checks whether <see cref ="tag"/> is contained in <see cref="SimulationObjectPropertyPath"/>.
    /// </summary>
    /// <returns><c>true</c>, if contains was checked, <c>false</c> otherwise.</returns>
    /// <param name="tag">Tag.</param>
    public bool Contains(string tag)
    {
        // This is a substring test on each whole token, so "Unit" also matches a token
        // "BigUnit,Hero". ContainsAt checks for a tag boundary instead.
        for (int i = 0; i < tokens.Length; ++i)
        {
            if (tokens[i].Contains(tag))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether the specified <see cref ="tag"/> is contained in the <see cref="SimulationObjectPropertyPath"/>
    /// token at a specific <see cref="index"/>
    /// </summary>
    /// <returns><c>true</c>, if at was contained <c>false</c> otherwise.</returns>
    /// <param name="tag">Tag.</param>
    /// <param name="index">Index.</param>
    public bool ContainsAt(string tag, int index)
    {
        // An out-of-range index returns false rather than throwing.
        if (index < 0 || index >= Length)
        {
            return false;
        }

        bool ret = false;
        // Scans every occurrence of tag in the token, and a hit counts only if it starts the token
        // or follows a comma, and ends the token or is followed by a comma. For token "Hero,Unit",
        // tag "Unit" matches at the end, while "Her" fails because 'o' follows it and "nit"
        // because 'U' precedes it.
        for (int tokenTagIndex = this[index].IndexOf(tag);
        		tokenTagIndex > -1;
        		tokenTagIndex = this[index].IndexOf(tag, tokenTagIndex + tag.Length))
        {
            if (tokenTagIndex > 0 && this[index][tokenTagIndex - 1] != ',')
            {
                continue;
            }

            if (tokenTagIndex + tag.Length < this[index].Length)
            {
                if (this[index][tokenTagIndex + tag.Length] == ',')
                {
                    ret = true;
                    break;
                }
            }
            else
            {
                ret = true;
                break;
            }
        }

        return (ret);
    }

	/// <summary>
	/// Checks the validity of the path.
	/// </summary>
	/// <returns><c>true</c>, if path has at least one act, <c>false</c> otherwise.</returns>
	/// <param name="start">Start.</param>
	public bool CheckValidity(SimulationObject start)
	{
		// Passing firstOnly lets the child loops stop as soon as any match is found, so this only
		// tests for a nonzero count.
		return (CountUp(start, 0, true) > 0);
	}

	/// <summary>
	/// Counts the objects matching the path.
	/// </summary>
	/// <returns>The validated objects count.</returns>
	/// <param name="start">Start.</param>
	public int CountValidatedObjects(SimulationObject start)
	{
		return (CountUp(start, 0, false));
	}

	/// <summary>
	/// Returns null when nothing matches. The search is depth-first, with children tried in list
	/// order.
	/// </summary>
	public SimulationObject GetFirstValidatedObject(SimulationObject start)
	{
		return (BubbleUp(start, 0));
	}

    /// <summary>
    /// Handles the upward tokens starting from current. Any other token starts a downward match at
    /// current itself.
    /// </summary>
    private int CountUp(SimulationObject current, int index, bool firstOnly)
    {

        int count = 0;
        if (index < Length)
        {
            if (this[index] == Parent)
            {
                if (current.Parent != null)
                {
                    count += CountUp(current.Parent, index + 1, firstOnly);
                }
            }
            else if (this[index] == ParentRecursive)
            {

                // ".." must be followed by another token, because that token's tags decide where
                // the climb stops.
                if (CompareTags(current, this[index + 1]))
                {
                    count += CountDown(current, index + 1, firstOnly);
                }
                else
                {
                    // The climb stops at the root, and a branch with no match there adds nothing.
                    if (current.Parent != null)
                    {
                        count += CountUp(current.Parent, index, firstOnly);
                    }
                }
            }
            else if (this[index] == Root)
            {
                // The root is the first object reached with no Parent.
                SimulationObject currRoot = current;
                while (currRoot.Parent != null)
                {
                    currRoot = currRoot.Parent;
                }

                count += CountDown(currRoot, index + 1, firstOnly);
            }
            else
            {
                count += CountDown(current, index, firstOnly);
            }
        }

        return (count);
    }

    private int CountDown(SimulationObject current, int index, bool firstOnly)
    {
        int count = 0;

        if (index < Length)
        {
            // An upward token in the middle of a path hands the same object back to CountUp.
            if (this[index] == Parent || this[index] == ParentRecursive || this[index] == Root)
            {
	            count += CountUp(current, index, firstOnly);
            }
            else if (this[index] == string.Empty)
            {
                // For an empty token, the rest of the path is tried in every child at the same
                // index, which keeps the wildcard active all the way down.
                int objectCount = current.Objects.Count;
                for (int i = 0; i < objectCount; ++i)
                {
                    count += CountDown(current.Objects[i], index, firstOnly);
                    if (firstOnly && count > 0)
                        break;
                }

                // A trailing empty token also counts current itself, on top of any matches counted
                // in descendants.
                if (index == Length - 1)
                {
                    ++count;
                }
                else
                {
                    count += CountDown(current, index + 1, firstOnly);
                }
            }
            else
            {
                // A tag token must match current before its children are tried against the next
                // token. When the last token matches, current counts once.
                if (CompareTags(current, this[index]))
                {
                    if (index == Length - 1)
                    {
                        ++count;
                    }
                    else
                    {
                        int objectCount = current.Objects.Count;
                        for (int i = 0; i < objectCount; ++i)
                        {
                            count += CountDown(current.Objects[i], index + 1, firstOnly);
                            // In firstOnly mode the count only signals a nonzero result, not the
                            // full total.
                            if (firstOnly && count > 0)
                                break;
                        }
                    }
                }
            }
        }

        return (count);
    }

    /// <summary>
    /// Mirrors CountUp but returns the first matched object instead of a count, or null.
    /// </summary>
    private SimulationObject BubbleUp(SimulationObject current, int index)
    {
        if (index < Length)
        {
            if (this[index] == Parent)
            {
                if (current.Parent != null)
                {
                    return BubbleUp(current.Parent, index + 1);
                }
            }
            else if (this[index] == ParentRecursive)
            {
                if (CompareTags(current, this[index + 1]))
                {
                    return BubbleDown(current, index + 1);
                }
                
                	if (current.Parent != null)
                	{
                    	return BubbleUp(current.Parent, index);
                	}
            }
            else if (this[index] == Root)
            {
                SimulationObject currRoot = current;
                while (currRoot.Parent != null)
                {
                    currRoot = currRoot.Parent;
                }

                return BubbleDown(currRoot, index + 1);
            }
            else
            {
                return BubbleDown(current, index);
            }
        }

        return null;
    }

    /// <summary>
    /// Mirrors CountDown. For the wildcard, descendants are tried before current, so a deeper match
    /// is returned first.
    /// </summary>
    private SimulationObject BubbleDown(SimulationObject current, int index)
    {
        if (index < Length)
        {
            if (this[index] == Parent || this[index] == ParentRecursive || this[index] == Root)
            {
               return BubbleUp(current, index);
            }
            else if (this[index] == string.Empty)
            {
                SimulationObject ret = null;
                int objectCount = current.Objects.Count;
                for (int i = 0; i < objectCount; ++i)
                {
                    ret = BubbleDown(current.Objects[i], index);
                    if (ret != null)
                        return (ret);
                }

                if (index == Length - 1)
                {
                    return current;
                }
                else
                {
					return BubbleDown(current, index + 1);
                }
            }
            else
            {
                if (CompareTags(current, this[index]))
                {
                    if (index == Length - 1)
                    {
                        return current;
                    }
                    else
                    {
                        SimulationObject ret = null;
                        int objectCount = current.Objects.Count;
                        for (int i = 0; i < objectCount; ++i)
                        {
                            ret = BubbleDown(current.Objects[i], index + 1);
                            if (ret != null)
                                return (ret);
                        }
                    }
                }
            }
        }

        return (null);
    }

    private void ValidateString(ref string input)
    {
        input = input.Replace(" ", string.Empty);
        input = input.Replace("\n", string.Empty);
        input = input.Replace("\t", string.Empty);
    }

    /// <summary>
    /// A single tag is a plain membership test. A comma list requires every tag to be present, so
    /// "Hero,Unit" matches only objects tagged with both.
    /// </summary>
    private bool CompareTags(SimulationObject current, string token)
    {

        if (token.IndexOf(',') == -1)
        {
            return current.Tags.Contains(token);
        }
        else
        {
            IEnumerable<string> tagList = StringExtension.SplitFast(token, ',');
            bool ret = false;
            foreach (string t in tagList)
            {
                if (current.Tags.Contains(t))
                {
                    ret = true;
                }
                else
                {
                    // The check ends at the first missing tag.
                    return false;
                }
            }

            return (ret);
        }
        
    }
	#endregion	
    #region fields
    private string[] tokens = null;
    #endregion    
}
