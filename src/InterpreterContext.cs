/*
 * Evaluates text tokens against one SimulationObject, replacing each embedded "$(key)" or
 * "count(path)" sequence with a value read from that object. Evaluate locates sequences with
 * FindAnySequence and FindSequence, strips their delimiters with FindRemplacementKey and resolves
 * "$" keys through EvaluateSimulationObjectPath, checking the register dictionary before any
 * lookup.
 */
using System;

public class InterpreterContext
{
	public SimulationObject SimulationObject { get; private set; }

	/// <summary>
	/// Values keyed by whole tokens or sequences; an entry found here wins over any lookup on the
	/// SimulationObject.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, object> registers = new System.Collections.Generic.Dictionary<string, object>();

	public InterpreterContext(SimulationObject simulationObject)
	{
		this.SimulationObject = simulationObject;
	}

	/// <summary>
	/// Only tests whether "$" or "count" occurs anywhere in the token; neither the position nor a
	/// closing parenthesis is checked.
	/// </summary>
	public static bool StartsWithSequence(string token)
	{
		return token.Contains("$") || token.Contains("count");
	}

	/// <summary>
	/// Position must lie inside the token. FindSequence moves only this method's copy of position,
	/// so the caller's index is unchanged; true means a complete sequence was found from position
	/// on.
	/// </summary>
	public static bool StartsWithSequence(string token, int position, out string sequence)
	{
		sequence = null;

		if (token[position] == '$')
		{
			sequence = FindSequence("$(", ")",token, ref position);
		}
		else if (token.Length >= position + 5 && token.IndexOf("count", position, 5) == position)
		{
			sequence = FindSequence("count(", ")", token, ref position);
		}

		return string.IsNullOrEmpty(sequence) == false;
	}

	/// <summary>
	/// A token holding any "$" is searched only for "$(" sequences, so "count(" sequences are
	/// reached once no "$" remains; on success position moves just past the closing parenthesis.
	/// </summary>
	public static string FindAnySequence(string token, ref int position)
	{
		if (string.IsNullOrEmpty(token)) { return null; }

		if (token.Contains("$"))
		{
			return FindSequence("$(", ")", token, ref position);
		}
		else if(token.Contains("count"))
		{
			return FindSequence("count(", ")", token, ref position);
		}

		// we didnt find any interesting sequence, lets get out
		position = token.Length;

		return null;
	}

	public void Register(string name, object value)
	{
		if (this.registers.ContainsKey(name) == false)
		{
			this.registers.Add(name, value);
		}
		else
		{
			this.registers[name] = value;
		}
	}

	public object Evaluate(string token, object defaultValue)
	{
		object res = Evaluate(token);

		if (res != null) { return res; }

		return defaultValue;
	}

	/// <summary>
	/// Example: with property Health at 10, "$(Health) + 1" yields sequence "$(Health)", key
	/// "Health" and value 10; the token becomes "10 + 1", position restarts at 0, no further
	/// sequence is found and "10 + 1" is returned.
	/// </summary>
	public object Evaluate(string token)
	{
		if (string.IsNullOrEmpty(token)) {  return token; }

		object result = false;

		if (this.registers.TryGetValue(token, out result) == true)
		{
			return result;
		}

		int position = 0;
		string sequence = FindAnySequence(token, ref position);
		while (sequence != null)
		{
			string replacementKey = string.Empty;
			object replacement = null;

			if (this.registers.TryGetValue(sequence, out replacement) == false)
			{
				if (sequence.StartsWith("count"))
				{
					replacementKey = FindRemplacementKey("count(", ")", sequence);

					SimulationObjectPropertyPath path = new SimulationObjectPropertyPath(replacementKey);
					replacement = path.CountValidatedObjects(this.SimulationObject);
				}
				else if (sequence.StartsWith("$"))
				{
					replacementKey = FindRemplacementKey("$(", ")", sequence);

					replacement = EvaluateSimulationObjectPath(replacementKey);
				}
			}

			// A sequence covering the whole token returns its value rather than text, with null
			// turned into false.
			if (token == sequence)
			{
				if (replacement == null)
				{
					replacement = false;
				}
				// The token may have become this sequence only after earlier replacements, so the
				// sequence can already be registered.
				registers[sequence] = replacement;
				return replacement;
			}
			else if (replacement != null)
			{
				// Replace swaps every occurrence of the sequence, and position restarts at 0
				// because the text has shifted; after a null replacement position stays past the
				// sequence, so it is skipped.
				string replace = replacement.ToString();

				token = token.Replace(sequence, replace);
				position = 0;
			}

			sequence = FindAnySequence(token, ref position);
		}

		return token;
	}

	/// <summary>
	/// Example: "a$(x)b" from position 0 gives start 1, stop 4, position 5 and "$(x)", delimiters
	/// included. Null is returned, with position untouched, when either delimiter is missing.
	/// </summary>
	private static string FindSequence(string sequenceStart, string sequenceStop, string token, ref int position)
	{
		int sequenceSize = sequenceStart.Length;

		int start = token.IndexOf(sequenceStart, position);
		if (start != -1)
		{
			int stop = token.IndexOf(sequenceStop, start + sequenceSize);
			if (stop != -1)
			{
				position = stop + sequenceStop.Length;
				return token.Substring(start, position - start);
			}
		}

		return null;
	}

	private static string FindRemplacementKey(string sequenceStart, string sequenceStop, string sequence)
	{
		int sequenceSize = sequenceStart.Length;

		int start = sequence.IndexOf(sequenceStart, 0);
		if (start != -1)
		{
			int stop = sequence.IndexOf(sequenceStop, start + sequenceSize);
			if (stop != -1)
			{
				return sequence.Substring(start + sequenceSize, stop - start - sequenceSize);
			}
		}

		return null;
	}

	private object EvaluateSimulationObjectPath(string replacementKey)
	{
		if (string.Empty != replacementKey
			&& this.SimulationObject != null)
		{
			// With a colon, the part before it is a SimulationObjectPropertyPath picking the
			// target object, empty meaning this object, and the part after it names the property
			// read; a failed lookup falls through to false.
			if (replacementKey.IndexOf(':', 0) != -1)
			{
				string[] tokenPath = replacementKey.Split(':');
				SimulationObject targetToUse = this.SimulationObject;
				if (!string.IsNullOrEmpty(tokenPath[0]))
				{
					SimulationObjectPropertyPath path = new SimulationObjectPropertyPath(tokenPath[0]);
					targetToUse = path.GetFirstValidatedObject(this.SimulationObject);
				}

				if (targetToUse != null)
				{
					SimulationObjectProperty property = targetToUse.GetProperty(tokenPath[1]);
					if (property != null)
						return property.Value;
				}
			}
			else
			{
				SimulationObjectProperty property = this.SimulationObject.GetProperty(replacementKey);
				if (property != null)
				{
					return property.Value;
				}

				// The key is then taken as a descriptor type; a name starting with the type loses
				// that prefix, so type "Class" with descriptor "ClassWarrior" yields "Warrior".
				string descriptorName = this.SimulationObject.GetDescriptorNameFromType(replacementKey);
				if (string.IsNullOrEmpty(descriptorName) == false)
				{
					if(descriptorName.StartsWith(replacementKey))
					{
						descriptorName = descriptorName.Substring(replacementKey.Length);
					}

					return descriptorName;
				}
				else
				{
					SimulationObjectPropertyPath path = new SimulationObjectPropertyPath(replacementKey);
					return path.CheckValidity(this.SimulationObject);
				}
			}
		}

		return false;
	}
}
