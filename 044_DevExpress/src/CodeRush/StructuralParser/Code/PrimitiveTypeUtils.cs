using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The built-in types: their full names, ranges and default values, and the C# rules by which
	/// operands of arithmetic are promoted to a common type.
	/// </summary>
	public static class PrimitiveTypeUtils
	{
		static readonly PrimitiveType[] _Types = {
			PrimitiveType.Boolean, PrimitiveType.Char, PrimitiveType.String, PrimitiveType.SByte, PrimitiveType.Byte,
			PrimitiveType.Int16, PrimitiveType.UInt16, PrimitiveType.Int32, PrimitiveType.UInt32, PrimitiveType.Int64,
			PrimitiveType.UInt64, PrimitiveType.Single, PrimitiveType.Double, PrimitiveType.Decimal, PrimitiveType.DateTime,
			PrimitiveType.Object, PrimitiveType.IntPtr, PrimitiveType.Void };
		static readonly string[] _FullNames = {
			"System.Boolean", "System.Char", "System.String", "System.SByte", "System.Byte",
			"System.Int16", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64",
			"System.UInt64", "System.Single", "System.Double", "System.Decimal", "System.DateTime",
			"System.Object", "System.IntPtr", "System.Void" };
		static readonly string[] _Keywords = {
			"bool", "char", "string", "sbyte", "byte",
			"short", "ushort", "int", "uint", "long",
			"ulong", "float", "double", "decimal", null,
			"object", null, "void" };
		// The integer types from the narrowest, with their ranges.
		static readonly PrimitiveType[] _IntegerTypes = {
			PrimitiveType.SByte, PrimitiveType.Byte, PrimitiveType.Int16, PrimitiveType.UInt16,
			PrimitiveType.Int32, PrimitiveType.UInt32, PrimitiveType.Int64, PrimitiveType.UInt64 };
		static readonly decimal[] _Minimums = { sbyte.MinValue, byte.MinValue, short.MinValue, ushort.MinValue, int.MinValue, uint.MinValue, long.MinValue, ulong.MinValue };
		static readonly decimal[] _Maximums = { sbyte.MaxValue, byte.MaxValue, short.MaxValue, ushort.MaxValue, int.MaxValue, uint.MaxValue, long.MaxValue, ulong.MaxValue };

		/// <summary>The built-in type a full name (System.Int32) or a C# keyword (int) names; Unknown for other names.</summary>
		public static PrimitiveType ToPrimitiveType(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				return PrimitiveType.Unknown;
			int index = Array.IndexOf(_FullNames, fullName);
			if (index < 0)
				index = Array.IndexOf(_Keywords, fullName);
			return index < 0 ? PrimitiveType.Unknown : _Types[index];
		}
		/// <summary>The built-in type of a literal, or the one a type declaration or reference names; Unknown for others.</summary>
		public static PrimitiveType ToPrimitiveType(IElement element)
		{
			if (element == null)
				return PrimitiveType.Unknown;
			IPrimitiveExpression primitive = element as IPrimitiveExpression;
			if (primitive != null)
				return primitive.PrimitiveType;
			return ToPrimitiveType(element.FullName);
		}
		/// <summary>The full name of a built-in type (System.Int32); empty for None, Unknown, Null and Any.</summary>
		public static string GetFullTypeName(PrimitiveType type)
		{
			int index = Array.IndexOf(_Types, type);
			return index < 0 ? string.Empty : _FullNames[index];
		}
		/// <summary>True when the name (full, or a C# keyword) is that of a built-in type other than void.</summary>
		public static bool IsPrimitiveType(string fullName)
		{
			PrimitiveType type = ToPrimitiveType(fullName);
			return type != PrimitiveType.Unknown && type != PrimitiveType.Void;
		}
		public static bool IsIntegerType(PrimitiveType type)
		{
			return Array.IndexOf(_IntegerTypes, type) >= 0;
		}
		public static bool IsInt(decimal value)
		{
			return IsWhole(value) && value >= int.MinValue && value <= int.MaxValue;
		}
		public static bool IsLong(decimal value)
		{
			return IsWhole(value) && value >= long.MinValue && value <= long.MaxValue;
		}
		public static bool IsULong(decimal value)
		{
			return IsWhole(value) && value >= ulong.MinValue && value <= ulong.MaxValue;
		}
		static bool IsWhole(decimal value)
		{
			return decimal.Truncate(value) == value;
		}
		/// <summary>The range of an integer type (or of decimal, single and double as far as decimal holds them); 0 and 0 for other types.</summary>
		public static void GetMinAndMaxValues(PrimitiveType type, out decimal minValue, out decimal maxValue)
		{
			int index = Array.IndexOf(_IntegerTypes, type);
			if (index >= 0)
			{
				minValue = _Minimums[index];
				maxValue = _Maximums[index];
				return;
			}
			if (type == PrimitiveType.Char)
			{
				minValue = char.MinValue;
				maxValue = char.MaxValue;
				return;
			}
			if (type == PrimitiveType.Decimal || type == PrimitiveType.Single || type == PrimitiveType.Double)
			{
				minValue = decimal.MinValue;
				maxValue = decimal.MaxValue;
				return;
			}
			minValue = 0;
			maxValue = 0;
		}
		/// <summary>The value a variable of the type has before it is assigned: false, 0 of the type, '\0', or null.</summary>
		public static object GetDefaultValue(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Boolean: return false;
				case PrimitiveType.Char: return '\0';
				case PrimitiveType.SByte: return (sbyte)0;
				case PrimitiveType.Byte: return (byte)0;
				case PrimitiveType.Int16: return (short)0;
				case PrimitiveType.UInt16: return (ushort)0;
				case PrimitiveType.Int32: return 0;
				case PrimitiveType.UInt32: return 0U;
				case PrimitiveType.Int64: return 0L;
				case PrimitiveType.UInt64: return 0UL;
				case PrimitiveType.Single: return 0F;
				case PrimitiveType.Double: return 0D;
				case PrimitiveType.Decimal: return 0M;
				case PrimitiveType.DateTime: return default(DateTime);
			}
			return null;
		}
		public static object GetDefaultValue(string fullName)
		{
			return GetDefaultValue(ToPrimitiveType(fullName));
		}
		/// <summary>
		/// Every built-in type a literal's value fits, narrowest first: the integer types whose
		/// range holds a whole number, then single, double and decimal for any number; the
		/// literal's own type for a value that is no number.
		/// </summary>
		public static List<PrimitiveType> GetPrimitiveTypes(object value)
		{
			List<PrimitiveType> result = new List<PrimitiveType>();
			decimal number;
			if (!TryGetNumber(value, out number))
			{
				if (value != null)
				{
					PrimitiveType type = ToPrimitiveType(value.GetType().FullName);
					if (type != PrimitiveType.Unknown)
						result.Add(type);
				}
				return result;
			}
			if (IsWhole(number))
				for (int i = 0; i < _IntegerTypes.Length; i++)
					if (number >= _Minimums[i] && number <= _Maximums[i])
						result.Add(_IntegerTypes[i]);
			result.Add(PrimitiveType.Single);
			result.Add(PrimitiveType.Double);
			result.Add(PrimitiveType.Decimal);
			return result;
		}
		/// <summary>
		/// The types a literal may be taken as when it is an operand: its own type, and for an int
		/// constant also every other integer type whose range holds it (C#'s implicit constant
		/// conversions).
		/// </summary>
		public static List<PrimitiveType> GetBinaryOperatorPossibleTypes(object value, PrimitiveType type)
		{
			List<PrimitiveType> result = new List<PrimitiveType>();
			result.Add(type);
			decimal number;
			if (type != PrimitiveType.Int32 || !TryGetNumber(value, out number) || !IsWhole(number))
				return result;
			for (int i = 0; i < _IntegerTypes.Length; i++)
				if (_IntegerTypes[i] != type && number >= _Minimums[i] && number <= _Maximums[i])
					result.Add(_IntegerTypes[i]);
			return result;
		}
		static bool TryGetNumber(object value, out decimal number)
		{
			number = 0;
			if (value == null || value is bool || value is char || value is string || value is DateTime)
				return false;
			try
			{
				number = Convert.ToDecimal(value);
				return true;
			}
			catch (Exception e)
			{
				if (e is InvalidCastException || e is OverflowException || e is FormatException)
					return false;
				throw;
			}
		}
		/// <summary>
		/// The type of a C# arithmetic or bitwise operation on the two types (binary numeric
		/// promotion): string wins, two booleans stay boolean, numbers are widened to the wider of
		/// them and at least to int; Object for other pairs.
		/// </summary>
		public static PrimitiveType PromoteTypes(PrimitiveType first, PrimitiveType second)
		{
			if (first == PrimitiveType.String || second == PrimitiveType.String)
				return PrimitiveType.String;
			if (first == PrimitiveType.Boolean && second == PrimitiveType.Boolean)
				return PrimitiveType.Boolean;
			if (!IsNumeric(first) || !IsNumeric(second))
				return PrimitiveType.Object;
			if (first == PrimitiveType.Decimal || second == PrimitiveType.Decimal)
				return PrimitiveType.Decimal;
			if (first == PrimitiveType.Double || second == PrimitiveType.Double)
				return PrimitiveType.Double;
			if (first == PrimitiveType.Single || second == PrimitiveType.Single)
				return PrimitiveType.Single;
			if (first == PrimitiveType.UInt64 || second == PrimitiveType.UInt64)
				return PrimitiveType.UInt64;
			if (first == PrimitiveType.Int64 || second == PrimitiveType.Int64)
				return PrimitiveType.Int64;
			if (first == PrimitiveType.UInt32 || second == PrimitiveType.UInt32)
				return IsSigned(first) || IsSigned(second) ? PrimitiveType.Int64 : PrimitiveType.UInt32;
			return PrimitiveType.Int32;
		}
		public static PrimitiveType PromoteTypes(IElement first, IElement second)
		{
			return PromoteTypes(ToPrimitiveType(first), ToPrimitiveType(second));
		}
		/// <summary>
		/// The type of a C# unary operation on the type: ! gives bool; +, - and ~ widen the narrow
		/// integer types and char to int (and - takes uint to long); ++ and -- keep the type.
		/// </summary>
		public static PrimitiveType PromoteType(PrimitiveType type, UnaryOperatorType unaryOperator)
		{
			switch (unaryOperator)
			{
				case UnaryOperatorType.LogicalInversion:
					return PrimitiveType.Boolean;
				case UnaryOperatorType.UnaryPlus:
				case UnaryOperatorType.UnaryNegation:
				case UnaryOperatorType.BitwiseNot:
					if (type == PrimitiveType.SByte || type == PrimitiveType.Byte || type == PrimitiveType.Int16
						|| type == PrimitiveType.UInt16 || type == PrimitiveType.Char)
						return PrimitiveType.Int32;
					if (unaryOperator == UnaryOperatorType.UnaryNegation && type == PrimitiveType.UInt32)
						return PrimitiveType.Int64;
					return type;
			}
			return type;
		}
		public static PrimitiveType PromoteType(IElement type, UnaryOperatorType unaryOperator)
		{
			return PromoteType(ToPrimitiveType(type), unaryOperator);
		}
		static bool IsNumeric(PrimitiveType type)
		{
			return IsIntegerType(type) || type == PrimitiveType.Char || type == PrimitiveType.Single
				|| type == PrimitiveType.Double || type == PrimitiveType.Decimal;
		}
		static bool IsSigned(PrimitiveType type)
		{
			return type == PrimitiveType.SByte || type == PrimitiveType.Int16 || type == PrimitiveType.Int32 || type == PrimitiveType.Int64;
		}
	}
}
