/*
 * Picks a weighted random variation from a Variation node. The node's Weights text is split on its
 * separator characters. An index is drawn in proportion to the weights, turned into letters by
 * ToVariation and registered as "$(Variation)" in the traversal's interpreter context. An empty
 * string is registered when no entry is chosen.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlType("Variation"), XmlRoot("Variation")]
public class XmlVariationNode : XmlNode
{
	/// <summary>
	/// Constructor.
	/// </summary>
    public XmlVariationNode()
    {
        Weights = string.Empty;
        Separators = ",;:/|";
		Type = "Variation";
    }

    [XmlAttribute("Weights")]
    public string Weights { get; set; }

    private string separators;
    [XmlAttribute("Separator")]
    public string Separators
    {
        get { return separators; }
        set
        {
            // Null or empty values are ignored, so the default separator set stays in place.
            if (!string.IsNullOrEmpty(value))
            {
                separators = value;
            }
        }
    }
}

public class VariationAddIn : SimulationObjectTraversal.AddIn
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public VariationAddIn()
    {
    }

    /// <summary>
    /// Converts an index to an alpha representation.
    /// </summary>
    /// <remarks>
    ///  0 --> A
    /// 25 --> Z
    /// 26 --> AA
    /// </remarks>
    public static string ToVariation(int value)
    {
        // Letters before the last are built by recursion on value / 26 - 1, so 27 gives "AB", 51
        // "AZ" and 52 "BA".
        string alpha = string.Empty + (char)((value % 26) + 'A');

        if (26 <= value)
        {
            alpha = alpha.Insert(0, ToVariation(value / 26 - 1));
        }

        return alpha;
    }

    public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
    {
        if (node is XmlVariationNode)
        {
            XmlVariationNode xmlVariationNode = node as XmlVariationNode;

            if (string.IsNullOrEmpty(xmlVariationNode.Weights))
            {
                return;
            }

            if (string.IsNullOrEmpty(xmlVariationNode.Separators))
            {
                return;
            }

            char[] delimiterChars = xmlVariationNode.Separators.ToCharArray();
            // Empty pieces are kept, so "1,,2" gives three entries and the middle one counts with
            // weight zero.
            string[] strings = xmlVariationNode.Weights.Split(delimiterChars);

            if (0 != strings.Length)
            {
                int[] weights = new int[strings.Length];
                int totalWeight = 0;

                for (int i = 0; i < strings.Length; ++i)
                {
                    int weight = 0;

                    // Entries that do not parse keep weight zero; they still take an index but can
                    // never be drawn.
                    if (int.TryParse(strings[i], out weight))
                    {
                        totalWeight += weight;
                    }

                    weights[i] = weight;
                }

                // The integer overload excludes the upper bound, so with weights "2,1,3" the total
                // is 6 and the value falls in 0 to 5.
                int randomValue = UnityEngine.Random.Range(0, totalWeight);

                for (int i = 0; i < strings.Length; ++i)
                {
                    // Each weight is subtracted in turn: with 2,1,3, values 0–1 give "A", 2 gives
                    // "B" and 3–5 give "C".
                    if (randomValue < weights[i])
                    {
                        string variation = ToVariation(i);

                        traversal.InterpreterContext.Register("$(Variation)", variation);

                        return;
                    }

                    randomValue -= weights[i];
                }
            }

            // Reached when the loop selects nothing, for example when every weight is zero, so the
            // variable is cleared rather than left holding an earlier value.
            traversal.InterpreterContext.Register("$(Variation)", string.Empty);
        }
    }
}
