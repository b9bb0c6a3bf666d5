using System;
using System.Globalization;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A literal. The name is the literal as written ("1", "\"text\"", "null"); the value and its
	/// primitive type are read from it, and may be set apart from it.
	/// </summary>
	[Serializable]
	public class PrimitiveExpression : Expression, IPrimitiveExpression
	{
		object _PrimitiveValue;
		PrimitiveType _PrimitiveType;
		bool _IsVerbatimString;
		bool _IsInterpolatedString;

		public PrimitiveExpression()
		{
		}
		public PrimitiveExpression(string name)
		{
			Name = name ?? string.Empty;
			ReadLiteral(Name);
		}
		public PrimitiveExpression(string name, SourceRange range)
			: this(name)
		{
			SetRange(range);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.PrimitiveExpression; } }

		/// <summary>The value a condition tests against (the literal's value).</summary>
		public object TestValue { get { return _PrimitiveValue; } }
		public object PrimitiveValue
		{
			get { return _PrimitiveValue; }
			set { _PrimitiveValue = value; }
		}
		public PrimitiveType PrimitiveType
		{
			get { return _PrimitiveType; }
			set { _PrimitiveType = value; }
		}
		/// <summary>True for a verbatim string (@"..."); IsVerbatimString is the same flag.</summary>
		public bool IsVerbatimStringLiteral
		{
			get { return _IsVerbatimString; }
			set { _IsVerbatimString = value; }
		}
		public bool IsVerbatimString
		{
			get { return _IsVerbatimString; }
			set { _IsVerbatimString = value; }
		}
		/// <summary>True for an interpolated string ($"..."), whose value is its text without the $.</summary>
		public bool IsInterpolatedString
		{
			get { return _IsInterpolatedString; }
			set { _IsInterpolatedString = value; }
		}
		public bool IsInterpolatedStringLiteral
		{
			get { return _IsInterpolatedString; }
			set { _IsInterpolatedString = value; }
		}
		public bool IsNullLiteral { get { return _PrimitiveType == PrimitiveType.Null; } }
		public bool IsStringLiteral { get { return _PrimitiveType == PrimitiveType.String; } }
		public bool IsCharLiteral { get { return _PrimitiveType == PrimitiveType.Char; } }
		public bool IsBooleanLiteral { get { return _PrimitiveType == PrimitiveType.Boolean; } }
		public bool IsTrue { get { return IsBooleanLiteral && true.Equals(_PrimitiveValue); } }
		public bool IsFalse { get { return IsBooleanLiteral && false.Equals(_PrimitiveValue); } }

		/// <summary>Sets the value and type from the literal's text (C# and Visual Basic forms).</summary>
		void ReadLiteral(string text)
		{
			text = text.Trim();
			_PrimitiveValue = null;
			if (text.Length == 0)
			{
				_PrimitiveType = PrimitiveType.Unknown;
				return;
			}
			string lower = text.ToLowerInvariant();
			if (lower == "null" || lower == "nothing")
				_PrimitiveType = PrimitiveType.Null;
			else if (lower == "true" || lower == "false")
			{
				_PrimitiveType = PrimitiveType.Boolean;
				_PrimitiveValue = lower == "true";
			}
			else if (text.StartsWith("$\"") || text.StartsWith("$@\""))
			{
				_IsInterpolatedString = true;
				ReadLiteral(text.Substring(1));
			}
			else if (text[0] == '"' || text.StartsWith("@\""))
			{
				_PrimitiveType = PrimitiveType.String;
				_IsVerbatimString = text[0] == '@';
				string body = text.Substring(_IsVerbatimString ? 2 : 1);
				if (body.EndsWith("\""))
					body = body.Substring(0, body.Length - 1);
				_PrimitiveValue = _IsVerbatimString ? body.Replace("\"\"", "\"") : Unescape(body);
			}
			else if (text[0] == '\'' && text.Length >= 3)
			{
				_PrimitiveType = PrimitiveType.Char;
				string body = Unescape(text.Substring(1, text.Length - 2));
				_PrimitiveValue = body.Length > 0 ? body[0] : '\0';
			}
			else
				ReadNumber(lower);
		}
		void ReadNumber(string text)
		{
			_PrimitiveType = PrimitiveType.Unknown;
			CultureInfo culture = CultureInfo.InvariantCulture;
			bool hex = text.StartsWith("0x");
			string digits = hex ? text.Substring(2) : text;
			string suffix = string.Empty;
			while (digits.Length > 0 && "ulfdm".IndexOf(digits[digits.Length - 1]) >= 0 && !(hex && "fd".IndexOf(digits[digits.Length - 1]) >= 0))
			{
				suffix = digits[digits.Length - 1] + suffix;
				digits = digits.Substring(0, digits.Length - 1);
			}
			NumberStyles integerStyle = hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None;
			if (suffix == "f" || suffix == "d" || suffix == "m" || (!hex && (digits.Contains(".") || digits.Contains("e"))))
			{
				decimal decimalValue;
				double doubleValue;
				if (suffix == "m" && decimal.TryParse(digits, NumberStyles.Float, culture, out decimalValue))
					Set(PrimitiveType.Decimal, decimalValue);
				else if (double.TryParse(digits, NumberStyles.Float, culture, out doubleValue))
				{
					if (suffix == "f")
						Set(PrimitiveType.Single, (float)doubleValue);
					else
						Set(PrimitiveType.Double, doubleValue);
				}
				return;
			}
			ulong value;
			if (!ulong.TryParse(digits, integerStyle, culture, out value))
				return;
			bool unsigned = suffix.Contains("u");
			bool isLong = suffix.Contains("l");
			if (!unsigned && !isLong && value <= int.MaxValue)
				Set(PrimitiveType.Int32, (int)value);
			else if (unsigned && !isLong && value <= uint.MaxValue)
				Set(PrimitiveType.UInt32, (uint)value);
			else if (!unsigned && value <= long.MaxValue)
				Set(PrimitiveType.Int64, (long)value);
			else
				Set(PrimitiveType.UInt64, value);
		}
		void Set(PrimitiveType type, object value)
		{
			_PrimitiveType = type;
			_PrimitiveValue = value;
		}
		static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
				return text;
			try
			{
				return System.Text.RegularExpressions.Regex.Unescape(text);
			}
			catch (ArgumentException)
			{
				return text;
			}
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			PrimitiveExpression primitive = (PrimitiveExpression)other;
			return _PrimitiveType == primitive._PrimitiveType && Equals(_PrimitiveValue, primitive._PrimitiveValue);
		}

		object IPrimitiveExpression.Value { get { return _PrimitiveValue; } }
	}
}
