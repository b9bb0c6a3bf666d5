using System;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// The names under which Visual Basic's overloaded operators stand as methods: the operator's
	/// token, as VBElementBuilder names an Operator declaration (Operator +, Operator Mod,
	/// Widening Operator CType, ...).
	/// </summary>
	public static class VBOperatorHelper
	{
		// Operator, then its name with one operand, then with two (null: no such form).
		static readonly object[][] _Names = {
			new object[] { OperatorType.Add, "+", "+" },
			new object[] { OperatorType.Subtract, "-", "-" },
			new object[] { OperatorType.Multiply, null, "*" },
			new object[] { OperatorType.Divide, null, "/" },
			new object[] { OperatorType.Modulus, null, "Mod" },
			new object[] { OperatorType.IntegerDivision, null, "\\" },
			new object[] { OperatorType.Exponent, null, "^" },
			new object[] { OperatorType.Concatenate, null, "&" },
			new object[] { OperatorType.Like, null, "Like" },
			new object[] { OperatorType.BitwiseAnd, null, "And" },
			new object[] { OperatorType.BitwiseOr, null, "Or" },
			new object[] { OperatorType.ExclusiveOr, null, "Xor" },
			new object[] { OperatorType.LeftShift, null, "<<" },
			new object[] { OperatorType.RightShift, null, ">>" },
			new object[] { OperatorType.ValueEquality, null, "=" },
			new object[] { OperatorType.NonValueEquality, null, "<>" },
			new object[] { OperatorType.LessThan, null, "<" },
			new object[] { OperatorType.GreaterThan, null, ">" },
			new object[] { OperatorType.LessThanOrEqual, null, "<=" },
			new object[] { OperatorType.GreaterThanOrEqual, null, ">=" },
			new object[] { OperatorType.LogicalNot, "Not", null },
			new object[] { OperatorType.OnesComplement, "Not", null },
			new object[] { OperatorType.True, "IsTrue", null },
			new object[] { OperatorType.False, "IsFalse", null },
			new object[] { OperatorType.Implicit, "CType", null },
			new object[] { OperatorType.Explicit, "CType", null },
		};

		/// <summary>The name of the operator with count operands; empty where Visual Basic has no such operator.</summary>
		public static string GetOperatorName(OperatorType op, int count)
		{
			foreach (object[] entry in _Names)
				if ((OperatorType)entry[0] == op)
					return (string)(count == 1 ? entry[1] : entry[2]) ?? (string)(entry[1] ?? entry[2]);
			return string.Empty;
		}
	}
}
