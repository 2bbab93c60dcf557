using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Compiles a condition from infix to postfix tokens, then evaluates the tokens on a stack against
/// an InterpreterContext.
/// </summary>
public static class Interpreter
{
	/// <summary>
	/// Binary operators by precedence, higher binds tighter; "!" is the one unary operator.
	/// </summary>
	private static Dictionary<string, int> precedences = new Dictionary<string, int>
	{
		{ "!", 7 },
		{ "*", 6 }, { "/", 6 },
		{ "+", 5 }, { "-", 5 },
		{ "<", 4 }, { "<=", 4 }, { ">", 4 }, { ">=", 4 },
		{ "==", 3 }, { "!=", 3 },
		{ "&&", 2 },
		{ "||", 1 },
	};

	/// <summary>
	/// Splits the expression into tokens and returns them in postfix order (shunting-yard), e.g.
	/// "$(Health) > 5 && count(../EmpireY) == 1" gives "$(Health) 5 > count(../EmpireY) 1 == &&".
	/// Unbalanced parentheses or an operator without its operands throw a FormatException.
	/// </summary>
	public static string[] InfixTransform(string expression)
	{
		List<string> output = new List<string>();
		Stack<string> operators = new Stack<string>();
		bool expectOperand = true;

		foreach (string token in Tokenize(expression))
		{
			bool isOperator = precedences.ContainsKey(token);
			// "(" and "!" stand where an operand is expected, ")" and the binary operators after one.
			if (expectOperand != (token == "(" || token == "!" || !isOperator && token != ")"))
			{
				throw new FormatException("Unexpected '" + token + "' in condition: " + expression);
			}

			if (token == "(" || token == "!")
			{
				operators.Push(token);
			}
			else if (token == ")")
			{
				while (operators.Count > 0 && operators.Peek() != "(")
				{
					output.Add(operators.Pop());
				}

				if (operators.Count == 0)
				{
					throw new FormatException("Unbalanced parentheses in condition: " + expression);
				}

				operators.Pop();
			}
			else if (isOperator)
			{
				while (operators.Count > 0 && operators.Peek() != "(" && precedences[operators.Peek()] >= precedences[token])
				{
					output.Add(operators.Pop());
				}

				operators.Push(token);
				expectOperand = true;
			}
			else
			{
				output.Add(token);
				expectOperand = false;
			}
		}

		if (expectOperand)
		{
			throw new FormatException("Missing operand in condition: " + expression);
		}

		while (operators.Count > 0)
		{
			if (operators.Peek() == "(")
			{
				throw new FormatException("Unbalanced parentheses in condition: " + expression);
			}

			output.Add(operators.Pop());
		}

		return output.ToArray();
	}

	/// <summary>
	/// Evaluates postfix tokens. An empty token list, a condition that did not compile, gives false.
	/// </summary>
	public static object Execute(string[] tokens, InterpreterContext context)
	{
		if (tokens == null || tokens.Length == 0)
		{
			return false;
		}

		Stack<object> values = new Stack<object>();
		foreach (string token in tokens)
		{
			if (token == "!")
			{
				values.Push(!Convert.ToBoolean(values.Pop(), CultureInfo.InvariantCulture));
			}
			else if (precedences.ContainsKey(token))
			{
				object right = values.Pop();
				values.Push(Apply(token, values.Pop(), right));
			}
			else
			{
				values.Push(Operand(token, context));
			}
		}

		return values.Pop();
	}

	/// <summary>
	/// Cuts whole "$(...)" and "count(...)" sequences, words and numbers, operators and parentheses.
	/// </summary>
	private static List<string> Tokenize(string expression)
	{
		List<string> tokens = new List<string>();
		int position = 0;
		while (position < expression.Length)
		{
			char c = expression[position];
			string token;
			if (char.IsWhiteSpace(c))
			{
				++position;
				continue;
			}

			if (!InterpreterContext.StartsWithSequence(expression, position, out token) || expression.IndexOf(token, position, StringComparison.Ordinal) != position)
			{
				int end = position + 1;
				if (IsWordCharacter(c))
				{
					while (end < expression.Length && IsWordCharacter(expression[end]))
					{
						++end;
					}
				}
				else if (end < expression.Length && precedences.ContainsKey(expression.Substring(position, 2)))
				{
					++end;
				}

				token = expression.Substring(position, end - position);
				if (!IsWordCharacter(c) && !precedences.ContainsKey(token) && token != "(" && token != ")")
				{
					throw new FormatException("Unknown symbol '" + token + "' in condition: " + expression);
				}
			}

			tokens.Add(token);
			position += token.Length;
		}

		return tokens;
	}

	private static bool IsWordCharacter(char c)
	{
		return char.IsLetterOrDigit(c) || c == '_' || c == '.';
	}

	/// <summary>
	/// A sequence is evaluated by the context; a number (invariant culture) is a number, true and
	/// false are bools, and any other word stays text.
	/// </summary>
	private static object Operand(string token, InterpreterContext context)
	{
		if (InterpreterContext.StartsWithSequence(token))
		{
			return context.Evaluate(token);
		}

		float number;
		if (float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
		{
			return number;
		}

		bool boolean;
		if (bool.TryParse(token, out boolean))
		{
			return boolean;
		}

		return token;
	}

	private static object Apply(string operation, object left, object right)
	{
		switch (operation)
		{
			case "&&":
				return Convert.ToBoolean(left, CultureInfo.InvariantCulture) && Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			case "||":
				return Convert.ToBoolean(left, CultureInfo.InvariantCulture) || Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			case "==":
				return AreEqual(left, right);
			case "!=":
				return !AreEqual(left, right);
		}

		float a = Convert.ToSingle(left, CultureInfo.InvariantCulture);
		float b = Convert.ToSingle(right, CultureInfo.InvariantCulture);
		switch (operation)
		{
			case "*":
				return a * b;
			case "/":
				return a / b;
			case "+":
				return a + b;
			case "-":
				return a - b;
			case "<":
				return a < b;
			case "<=":
				return a <= b;
			case ">":
				return a > b;
			default:
				return a >= b;
		}
	}

	/// <summary>
	/// Numbers compare as numbers, anything else as text.
	/// </summary>
	private static bool AreEqual(object left, object right)
	{
		if (IsNumber(left) && IsNumber(right))
		{
			return Convert.ToSingle(left, CultureInfo.InvariantCulture) == Convert.ToSingle(right, CultureInfo.InvariantCulture);
		}

		return Convert.ToString(left, CultureInfo.InvariantCulture) == Convert.ToString(right, CultureInfo.InvariantCulture);
	}

	private static bool IsNumber(object value)
	{
		return value is float || value is int || value is double;
	}
}
