using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An operator a class may overload (operator + ..., Operator + ...). Where one sign has a
	/// unary and a binary form (+, -), the number of operands tells which is meant.
	/// </summary>
	public enum OperatorType
	{
		None,
		Add,
		Subtract,
		Multiply,
		Divide,
		Modulus,
		IntegerDivision,
		Exponent,
		Concatenate,
		Like,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		LeftShift,
		RightShift,
		ValueEquality,
		NonValueEquality,
		LessThan,
		GreaterThan,
		LessThanOrEqual,
		GreaterThanOrEqual,
		LogicalNot,
		OnesComplement,
		Increment,
		Decrement,
		True,
		False,
		Implicit,
		Explicit,
		PlusAssign
	}
}

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The names under which overloaded operators stand as methods (op_Addition, ...), as the
	/// compiler writes them into metadata, and the expressions that the binary ones build.
	/// </summary>
	public static class CSharpOperatorHelper
	{
		// Operator, then its method name with one operand, then with two (null: no such form).
		static readonly object[][] _Names = {
			new object[] { OperatorType.Add, "op_UnaryPlus", "op_Addition" },
			new object[] { OperatorType.Subtract, "op_UnaryNegation", "op_Subtraction" },
			new object[] { OperatorType.Multiply, null, "op_Multiply" },
			new object[] { OperatorType.Divide, null, "op_Division" },
			new object[] { OperatorType.Modulus, null, "op_Modulus" },
			new object[] { OperatorType.IntegerDivision, null, "op_IntegerDivision" },
			new object[] { OperatorType.Exponent, null, "op_Exponent" },
			new object[] { OperatorType.Concatenate, null, "op_Concatenate" },
			new object[] { OperatorType.Like, null, "op_Like" },
			new object[] { OperatorType.BitwiseAnd, null, "op_BitwiseAnd" },
			new object[] { OperatorType.BitwiseOr, null, "op_BitwiseOr" },
			new object[] { OperatorType.ExclusiveOr, null, "op_ExclusiveOr" },
			new object[] { OperatorType.LeftShift, null, "op_LeftShift" },
			new object[] { OperatorType.RightShift, null, "op_RightShift" },
			new object[] { OperatorType.ValueEquality, null, "op_Equality" },
			new object[] { OperatorType.NonValueEquality, null, "op_Inequality" },
			new object[] { OperatorType.LessThan, null, "op_LessThan" },
			new object[] { OperatorType.GreaterThan, null, "op_GreaterThan" },
			new object[] { OperatorType.LessThanOrEqual, null, "op_LessThanOrEqual" },
			new object[] { OperatorType.GreaterThanOrEqual, null, "op_GreaterThanOrEqual" },
			new object[] { OperatorType.PlusAssign, null, "op_AdditionAssignment" },
			new object[] { OperatorType.LogicalNot, "op_LogicalNot", null },
			new object[] { OperatorType.OnesComplement, "op_OnesComplement", null },
			new object[] { OperatorType.Increment, "op_Increment", null },
			new object[] { OperatorType.Decrement, "op_Decrement", null },
			new object[] { OperatorType.True, "op_True", null },
			new object[] { OperatorType.False, "op_False", null },
			new object[] { OperatorType.Implicit, "op_Implicit", null },
			new object[] { OperatorType.Explicit, "op_Explicit", null },
		};

		/// <summary>The method name of the operator with count operands; empty where it has no such form.</summary>
		public static string GetOperatorName(OperatorType op, int count)
		{
			foreach (object[] entry in _Names)
				if ((OperatorType)entry[0] == op)
				{
					string name = (string)(count == 1 ? entry[1] : entry[2]);
					if (name == null)
						name = (string)(entry[1] ?? entry[2]);
					return name;
				}
			return string.Empty;
		}
		/// <summary>The operator a method name stands for, in either form; None for other names.</summary>
		public static OperatorType GetOperatorTypeByMethodName(string name)
		{
			return GetOperatorTypeByMethodName(name, 0);
		}
		/// <summary>The operator a method name stands for with count operands (0: either); None for other names.</summary>
		public static OperatorType GetOperatorTypeByMethodName(string name, int count)
		{
			if (string.IsNullOrEmpty(name))
				return OperatorType.None;
			foreach (object[] entry in _Names)
				if ((count != 2 && name == (string)entry[1]) || (count != 1 && name == (string)entry[2]))
					return (OperatorType)entry[0];
			return OperatorType.None;
		}
		/// <summary>The expression left op right (a comparison for the relational operators, an assignment for +=); null where op has no binary form.</summary>
		public static BinaryOperatorExpression GetBinaryOperator(Expression left, OperatorType op, Expression right)
		{
			switch (op)
			{
				case OperatorType.ValueEquality:
					return new RelationalOperation(left, RelationalOperator.Equality, right);
				case OperatorType.NonValueEquality:
					return new RelationalOperation(left, RelationalOperator.Inequality, right);
				case OperatorType.LessThan:
					return new RelationalOperation(left, RelationalOperator.LessThan, right);
				case OperatorType.LessThanOrEqual:
					return new RelationalOperation(left, RelationalOperator.LessOrEqual, right);
				case OperatorType.GreaterThan:
					return new RelationalOperation(left, RelationalOperator.GreaterThan, right);
				case OperatorType.GreaterThanOrEqual:
					return new RelationalOperation(left, RelationalOperator.GreaterOrEqual, right);
				case OperatorType.PlusAssign:
					return new AssignmentExpression(left, "+=", right);
			}
			BinaryOperatorType binaryOperator = BinaryOperatorExpression.GetBinaryOperatorType(op);
			if (binaryOperator == BinaryOperatorType.None)
				return null;
			return new BinaryOperatorExpression(left, binaryOperator, right);
		}
	}
}
