using System;
using System.Collections.Generic;

/// <summary>
/// String extensions.
/// </summary>
public static class StringExtension
{
    /// <summary>
    /// String split method with smallest memory footprint possible.
    /// </summary>
    /// <param name="tags">String to split.</param>
    /// <param name="separator">Separator character.</param>
    public static IEnumerable<string> SplitFast(this string tags, char separator)
    {
        // Lock in the separator index.
        int separatorIndex = tags.IndexOf(separator);
        // Empty tokens are yielded for adjacent separators and for a leading separator; a trailing
        // separator yields no final empty token, and an empty string yields nothing.
        int startIndex = 0;
        int tokenLength = 0;
        string token = null;

        // Continue till the whole string has been processed.
        while (startIndex < tags.Length)
        {
            // Get tag lenght.
            if (separatorIndex != -1)
            {
                // Example: "a,,b" with ',' gives "a", "", "b".
                tokenLength = separatorIndex - startIndex;
            }
            else
            {
                tokenLength = tags.Length - startIndex;
                // Pretends a separator sits just past the end so the next start index leaves the
                // loop.
                separatorIndex = tags.Length;
            }

            // Generate tag.
            if (0 < tokenLength)
            {
                token = tags.Substring(startIndex, tokenLength);
            }
            else
            {
                token = string.Empty;
            }

            // Return tag to enumerator.
            yield return token;

            // Reset start just after the separator index.
            startIndex = separatorIndex + 1;

            // Skip separator index to next.
            if (startIndex < tags.Length)
            {
                // Recalculate the index relative to the retained start index.
                separatorIndex = tags.IndexOf(separator, startIndex);
            }
        }
    }
}
