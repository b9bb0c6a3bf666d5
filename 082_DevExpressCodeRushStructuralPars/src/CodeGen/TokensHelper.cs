using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The numbers of C# tokens: 1 for an identifier (contextual keywords such as get, set, var
	/// included), the keywords from 8 in alphabetical order, then the operators and punctuation;
	/// 0 for anything else (literals, comments).
	/// </summary>
	public static class TokensHelper
	{
		public const int Identifier = 1;
		static readonly Dictionary<string, int> _TokenTypes = new Dictionary<string, int>();

		static TokensHelper()
		{
			string[] keywords =
			{
				"abstract", "as", "base", "bool", "break", "byte", "case", "catch", "char", "checked",
				"class", "const", "continue", "decimal", "default", "delegate", "do", "double", "else", "enum",
				"event", "explicit", "extern", "false", "finally", "fixed", "float", "for", "foreach", "goto",
				"if", "implicit", "in", "int", "interface", "internal", "is", "lock", "long", "namespace",
				"new", "null", "object", "operator", "out", "override", "params", "private", "protected", "public",
				"readonly", "ref", "return", "sbyte", "sealed", "short", "static", "string", "struct", "switch",
				"this", "throw", "true", "try", "typeof", "uint", "ulong", "unchecked", "unsafe", "ushort",
				"using", "virtual", "void", "volatile", "while",
			};
			for (int i = 0; i < keywords.Length; i++)
				_TokenTypes.Add(keywords[i], 8 + i);
			string[] operators =
			{
				"&&", "||", "&", "&=", "=", "--", "/=", ":", ",", "::",
				"==", ".", "/", ">=", ">", "++", "<<", "{", "[", "(",
				"<<=", "<", "<=", "-", "-=", "%=", "!=", "!", "|=", "+",
				"+=", "?", "}", "]", ")", ";", "~", "*", "*=", "^=",
				"|", "^", "%", ">>", ">>=", "??", "->", "??=",
			};
			for (int i = 0; i < operators.Length; i++)
				_TokenTypes.Add(operators[i], 83 + i);
			_TokenTypes.Add("sizeof", 131);
			_TokenTypes.Add("stackalloc", 132);
			_TokenTypes.Add("=>", 136);
		}

		public static bool IsKeyword(string text)
		{
			int type;
			return text != null && _TokenTypes.TryGetValue(text, out type) && type >= 8 && (type < 83 || type == 131 || type == 132);
		}

		/// <summary>The number of the token the text is.</summary>
		public static int GetTokenType(string text)
		{
			int type;
			if (string.IsNullOrEmpty(text))
				return 0;
			if (_TokenTypes.TryGetValue(text, out type))
				return type;
			return IsIdentifier(text) ? Identifier : 0;
		}
		static bool IsIdentifier(string text)
		{
			int start = text[0] == '@' ? 1 : 0;
			if (text.Length <= start || !(char.IsLetter(text[start]) || text[start] == '_'))
				return false;
			for (int i = start + 1; i < text.Length; i++)
				if (!(char.IsLetterOrDigit(text[i]) || text[i] == '_'))
					return false;
			return true;
		}

		/// <summary>The operator of the expression as C# writes it.</summary>
		public static string GetOperatorText(BinaryOperatorExpression expression)
		{
			if (expression is ConditionalTypeCast)
				return "as";
			if (expression is TypeCheck)
				return "is";
			if (expression is NullCoalescingExpression)
				return "??";
			RelationalOperation relational = expression as RelationalOperation;
			if (relational != null)
				switch (relational.RelationalOperator)
				{
					case RelationalOperator.Equality:
					case RelationalOperator.IdentityEquality:
					case RelationalOperator.ValueEquality: return "==";
					case RelationalOperator.Inequality:
					case RelationalOperator.IdentityInequality:
					case RelationalOperator.ValueInequality: return "!=";
					case RelationalOperator.LessThan: return "<";
					case RelationalOperator.LessOrEqual: return "<=";
					case RelationalOperator.GreaterThan: return ">";
					case RelationalOperator.GreaterOrEqual: return ">=";
				}
			LogicalOperation logical = expression as LogicalOperation;
			if (logical != null)
				switch (logical.LogicalOperator)
				{
					case LogicalOperator.And: return "&";
					case LogicalOperator.Or: return "|";
					case LogicalOperator.ExclusiveOr: return "^";
					case LogicalOperator.ShortCircuitAnd: return "&&";
					case LogicalOperator.ShortCircuitOr: return "||";
				}
			switch (expression.BinaryOperator)
			{
				case BinaryOperatorType.Add: return "+";
				case BinaryOperatorType.Subtract: return "-";
				case BinaryOperatorType.Multiply: return "*";
				case BinaryOperatorType.Divide: return "/";
				case BinaryOperatorType.Modulus: return "%";
				case BinaryOperatorType.ShiftLeft: return "<<";
				case BinaryOperatorType.ShiftRight: return ">>";
				case BinaryOperatorType.UnsignedShiftRight: return ">>>";
				case BinaryOperatorType.BitwiseAnd: return "&";
				case BinaryOperatorType.BitwiseOr: return "|";
				case BinaryOperatorType.ExclusiveOr: return "^";
				case BinaryOperatorType.BooleanAnd: return "&&";
				case BinaryOperatorType.BooleanOr: return "||";
				case BinaryOperatorType.ValueEquality:
				case BinaryOperatorType.IdentityEquality: return "==";
				case BinaryOperatorType.ValueInequality:
				case BinaryOperatorType.IdentityInequality: return "!=";
				case BinaryOperatorType.LessThan: return "<";
				case BinaryOperatorType.LessThanOrEqual: return "<=";
				case BinaryOperatorType.GreaterThan: return ">";
				case BinaryOperatorType.GreaterThanOrEqual: return ">=";
				case BinaryOperatorType.Is: return "is";
			}
			return expression.OperatorText;
		}
		/// <summary>The token of the expression's operator.</summary>
		public static int GetBinaryOperatorTokenType(BinaryOperatorExpression expression)
		{
			return GetTokenType(GetOperatorText(expression));
		}
		public static int GetTokenTypeForAssignmentOperator(AssignmentOperatorType type)
		{
			return GetTokenType(CStatementCodeGenBase.GetAssignmentOperatorText(type));
		}
		public static int GetLogicalOperationTokenType(LogicalOperation expression, LogicalOperator logicalOperator)
		{
			return GetTokenType(GetOperatorText(expression));
		}
	}
}
