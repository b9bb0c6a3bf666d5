// Stand-in for the control suite's filter criteria (not served): called members only. A criteria
// string such as "[Class member type] = 'Method' AND [Class visibility] = 'Public'" is parsed into
// operators: properties in brackets, values in quotes (or numbers), = <> < > <= >=, AND, OR, NOT and
// parentheses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering
{
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

	public enum GroupOperatorType { And, Or }

	public enum UnaryOperatorType { Not }

	/// <summary>A node of a parsed criteria.</summary>
	public abstract class CriteriaOperator
	{
		/// <summary>The criteria of a criteria string; null for an empty one. Throws a FormatException on text it can't read.</summary>
		public static CriteriaOperator Parse(string criteria)
		{
			if (string.IsNullOrWhiteSpace(criteria))
				return null;
			CriteriaParser parser = new CriteriaParser(criteria);
			CriteriaOperator result = parser.ParseOr();
			parser.ExpectEnd();
			return result;
		}
	}

	public class OperandProperty : CriteriaOperator
	{
		public OperandProperty(string propertyName) { PropertyName = propertyName; }
		public string PropertyName { get; set; }
		public override string ToString() { return "[" + PropertyName + "]"; }
	}

	public class OperandValue : CriteriaOperator
	{
		public OperandValue(object value) { Value = value; }
		public object Value { get; set; }
		public override string ToString()
		{
			return Value is string ? "'" + ((string)Value).Replace("'", "''") + "'" : Convert.ToString(Value, CultureInfo.InvariantCulture);
		}
	}

	public class BinaryOperator : CriteriaOperator
	{
		public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type)
		{
			LeftOperand = left;
			RightOperand = right;
			OperatorType = type;
		}
		public CriteriaOperator LeftOperand { get; set; }
		public CriteriaOperator RightOperand { get; set; }
		public BinaryOperatorType OperatorType { get; set; }
	}

	public class GroupOperator : CriteriaOperator
	{
		readonly List<CriteriaOperator> _Operands = new List<CriteriaOperator>();
		public GroupOperator(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
		{
			OperatorType = type;
			_Operands.AddRange(operands);
		}
		public GroupOperatorType OperatorType { get; set; }
		public List<CriteriaOperator> Operands { get { return _Operands; } }
	}

	public class UnaryOperator : CriteriaOperator
	{
		public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand)
		{
			OperatorType = type;
			Operand = operand;
		}
		public UnaryOperatorType OperatorType { get; set; }
		public CriteriaOperator Operand { get; set; }
	}

	/// <summary>A recursive descent reader of criteria strings (OR below AND below NOT below comparisons).</summary>
	class CriteriaParser
	{
		readonly string _Text;
		int _Pos;

		public CriteriaParser(string text) { _Text = text; }

		void SkipSpaces()
		{
			while (_Pos < _Text.Length && char.IsWhiteSpace(_Text[_Pos]))
				_Pos++;
		}

		bool TakeWord(string word)
		{
			SkipSpaces();
			if (string.Compare(_Text, _Pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			int end = _Pos + word.Length;
			if (char.IsLetter(word[0]) && end < _Text.Length && char.IsLetterOrDigit(_Text[end]))
				return false;
			_Pos = end;
			return true;
		}

		FormatException Error()
		{
			return new FormatException("Can't read the criteria at " + _Pos + ": " + _Text);
		}

		public void ExpectEnd()
		{
			SkipSpaces();
			if (_Pos < _Text.Length)
				throw Error();
		}

		public CriteriaOperator ParseOr()
		{
			List<CriteriaOperator> operands = new List<CriteriaOperator> { ParseAnd() };
			while (TakeWord("OR") || TakeWord("||"))
				operands.Add(ParseAnd());
			return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.Or, operands);
		}

		CriteriaOperator ParseAnd()
		{
			List<CriteriaOperator> operands = new List<CriteriaOperator> { ParseNot() };
			while (TakeWord("AND") || TakeWord("&&"))
				operands.Add(ParseNot());
			return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.And, operands);
		}

		CriteriaOperator ParseNot()
		{
			if (TakeWord("NOT") || TakeWord("!"))
				return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
			return ParseComparison();
		}

		CriteriaOperator ParseComparison()
		{
			CriteriaOperator left = ParseOperand();
			BinaryOperatorType type;
			if (TakeWord("<>") || TakeWord("!="))
				type = BinaryOperatorType.NotEqual;
			else if (TakeWord("<="))
				type = BinaryOperatorType.LessOrEqual;
			else if (TakeWord(">="))
				type = BinaryOperatorType.GreaterOrEqual;
			else if (TakeWord("==") || TakeWord("="))
				type = BinaryOperatorType.Equal;
			else if (TakeWord("<"))
				type = BinaryOperatorType.Less;
			else if (TakeWord(">"))
				type = BinaryOperatorType.Greater;
			else
				return left;
			return new BinaryOperator(left, ParseOperand(), type);
		}

		CriteriaOperator ParseOperand()
		{
			SkipSpaces();
			if (_Pos >= _Text.Length)
				throw Error();
			char c = _Text[_Pos];
			if (c == '(')
			{
				_Pos++;
				CriteriaOperator inner = ParseOr();
				if (!TakeWord(")"))
					throw Error();
				return inner;
			}
			if (c == '[')
			{
				int end = _Text.IndexOf(']', _Pos);
				if (end < 0)
					throw Error();
				string name = _Text.Substring(_Pos + 1, end - _Pos - 1);
				_Pos = end + 1;
				return new OperandProperty(name);
			}
			if (c == '\'')
			{
				StringBuilder value = new StringBuilder();
				for (_Pos++; ; _Pos++)
				{
					if (_Pos >= _Text.Length)
						throw Error();
					if (_Text[_Pos] == '\'')
					{
						if (_Pos + 1 < _Text.Length && _Text[_Pos + 1] == '\'')
							_Pos++;
						else
							break;
					}
					value.Append(_Text[_Pos]);
				}
				_Pos++;
				return new OperandValue(value.ToString());
			}
			int start = _Pos;
			while (_Pos < _Text.Length && (char.IsLetterOrDigit(_Text[_Pos]) || _Text[_Pos] == '.' || _Text[_Pos] == '-' || _Text[_Pos] == '_'))
				_Pos++;
			if (_Pos == start)
				throw Error();
			string word = _Text.Substring(start, _Pos - start);
			long number;
			if (long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return new OperandValue(number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number);
			if (string.Equals(word, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(word, "False", StringComparison.OrdinalIgnoreCase))
				return new OperandValue(string.Equals(word, "True", StringComparison.OrdinalIgnoreCase));
			// A bare word is a property name, as the suite's criteria language allows.
			return new OperandProperty(word);
		}
	}
}
