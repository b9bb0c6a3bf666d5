using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// left operator right (a + b, x &amp;&amp; y). The left side is the first part, the right side the
	/// second; the name is the operator as C# writes it.
	/// </summary>
	[Serializable]
	public partial class BinaryOperatorExpression : OperatorExpression, IBinaryOperatorExpression
	{
		static readonly string[] _OperatorTexts = { "+", "Add", "-", "Subtract", "*", "Multiply", "/", "Divide",
			"%", "Modulus", "\\", "IntegerDivision", "^", "Exponentiation", "&", "Concatenation", "<<", "ShiftLeft", ">>", "ShiftRight",
			">>>", "UnsignedShiftRight", "|", "BitwiseOr", "&&", "BooleanAnd", "||", "BooleanOr", "==", "ValueEquality", "!=", "ValueInequality",
			"<>", "ValueInequality", "<", "LessThan", "<=", "LessThanOrEqual", ">", "GreaterThan", ">=", "GreaterThanOrEqual",
			"===", "StrictEquality", "!==", "StrictInequality", "Like", "Like", "Is", "Is", "IsNot", "IdentityInequality", "instanceof", "InstanceOf",
			"in", "In", "Mod", "Modulus", "And", "BitwiseAnd", "Or", "BitwiseOr", "Xor", "ExclusiveOr", "AndAlso", "BooleanAnd", "OrElse", "BooleanOr" };

		Expression _LeftSide;
		Expression _RightSide;
		BinaryOperatorType _BinaryOperator;
		SourceRange _OperatorRange;

		public BinaryOperatorExpression()
		{
		}
		public BinaryOperatorExpression(Expression leftSide, Expression rightSide)
			: this(leftSide, BinaryOperatorType.None, rightSide)
		{
		}
		public BinaryOperatorExpression(Expression leftSide, BinaryOperatorType binaryOperator, Expression rightSide)
		{
			LeftSide = leftSide;
			RightSide = rightSide;
			BinaryOperator = binaryOperator;
		}
		/// <summary>An operation given by its operator's text (+, &amp;&amp;, Mod, AndAlso, ...).</summary>
		public BinaryOperatorExpression(Expression leftSide, string operatorText, Expression rightSide)
			: this(leftSide, GetBinaryOperatorType(operatorText), rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.BinaryOperatorExpression; } }

		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { SetOwnedPart(ref _LeftSide, value); }
		}
		public Expression RightSide
		{
			get { return _RightSide; }
			set { SetOwnedPart(ref _RightSide, value); }
		}
		public BinaryOperatorType BinaryOperator
		{
			get { return _BinaryOperator; }
			set
			{
				_BinaryOperator = value;
				InternalName = GetOperatorText(value);
			}
		}

		/// <summary>Where the operator stands in the file (set by the parser).</summary>
		public override SourceRange OperatorRange
		{
			get { return _OperatorRange; }
			set { _OperatorRange = value; }
		}
		/// <summary>The operator as written; set with the operator, and changeable apart from it.</summary>
		public string OperatorText
		{
			get { return Name; }
			set { Name = value; }
		}

		// The binary operators a class may overload, beside the overloadable operator each stands for.
		static readonly BinaryOperatorType[] _Overloadable = {
			BinaryOperatorType.Add, BinaryOperatorType.Subtract, BinaryOperatorType.Multiply, BinaryOperatorType.Divide,
			BinaryOperatorType.Modulus, BinaryOperatorType.IntegerDivision, BinaryOperatorType.Exponentiation,
			BinaryOperatorType.Concatenation, BinaryOperatorType.Like, BinaryOperatorType.ShiftLeft, BinaryOperatorType.ShiftRight,
			BinaryOperatorType.BitwiseAnd, BinaryOperatorType.BitwiseOr, BinaryOperatorType.ExclusiveOr,
			BinaryOperatorType.ValueEquality, BinaryOperatorType.ValueInequality, BinaryOperatorType.LessThan,
			BinaryOperatorType.GreaterThan, BinaryOperatorType.LessThanOrEqual, BinaryOperatorType.GreaterThanOrEqual };
		static readonly OperatorType[] _OverloadedAs = {
			OperatorType.Add, OperatorType.Subtract, OperatorType.Multiply, OperatorType.Divide,
			OperatorType.Modulus, OperatorType.IntegerDivision, OperatorType.Exponent,
			OperatorType.Concatenate, OperatorType.Like, OperatorType.LeftShift, OperatorType.RightShift,
			OperatorType.BitwiseAnd, OperatorType.BitwiseOr, OperatorType.ExclusiveOr,
			OperatorType.ValueEquality, OperatorType.NonValueEquality, OperatorType.LessThan,
			OperatorType.GreaterThan, OperatorType.LessThanOrEqual, OperatorType.GreaterThanOrEqual };

		/// <summary>The overloadable operator a binary operator calls; None where a class can't overload it (&amp;&amp;, is).</summary>
		public static OperatorType GetOverloadableOperatorType(BinaryOperatorType binaryOperator)
		{
			int index = Array.IndexOf(_Overloadable, binaryOperator);
			return index < 0 ? OperatorType.None : _OverloadedAs[index];
		}
		/// <summary>The binary operator that calls an overloadable operator; None where it has no binary form.</summary>
		public static BinaryOperatorType GetBinaryOperatorType(OperatorType op)
		{
			int index = Array.IndexOf(_OverloadedAs, op);
			return index < 0 ? BinaryOperatorType.None : _Overloadable[index];
		}
		/// <summary>The operator that a text stands for; None for a text that names no operator.</summary>
		public static BinaryOperatorType GetBinaryOperatorType(string operatorText)
		{
			if (operatorText == null)
				return BinaryOperatorType.None;
			string text = operatorText.Trim();
			// C# meanings win where Visual Basic spells another operator the same way.
			if (text == "&")
				return BinaryOperatorType.BitwiseAnd;
			if (text == "^")
				return BinaryOperatorType.ExclusiveOr;
			for (int i = 0; i < _OperatorTexts.Length; i += 2)
				if (string.Equals(_OperatorTexts[i], text, StringComparison.OrdinalIgnoreCase))
					return (BinaryOperatorType)Enum.Parse(typeof(BinaryOperatorType), _OperatorTexts[i + 1]);
			return BinaryOperatorType.None;
		}
		/// <summary>The operator as C# writes it ("+", "&amp;&amp;"); empty for None.</summary>
		public static string GetOperatorText(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.BitwiseAnd: return "&";
				case BinaryOperatorType.ExclusiveOr: return "^";
				case BinaryOperatorType.Exponentiation: return "^";
				case BinaryOperatorType.Concatenation: return "&";
				case BinaryOperatorType.IdentityEquality: return "==";
				case BinaryOperatorType.IdentityInequality: return "!=";
				case BinaryOperatorType.None: return string.Empty;
			}
			// The operator is compared by value: its name alone may be any of its aliases (LessThan, Less).
			for (int i = 1; i < _OperatorTexts.Length; i += 2)
				if ((BinaryOperatorType)Enum.Parse(typeof(BinaryOperatorType), _OperatorTexts[i]) == binaryOperator)
					return _OperatorTexts[i - 1];
			return binaryOperator.ToString();
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_LeftSide);
			parts.Add(_RightSide);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_LeftSide == oldElement)
				_LeftSide = newElement as Expression;
			else if (_RightSide == oldElement)
				_RightSide = newElement as Expression;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _BinaryOperator == ((BinaryOperatorExpression)other)._BinaryOperator;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			BinaryOperatorExpression operation = source as BinaryOperatorExpression;
			if (operation == null)
				return;
			_LeftSide = GetClonedNode(operation, operation._LeftSide) as Expression;
			_RightSide = GetClonedNode(operation, operation._RightSide) as Expression;
			_BinaryOperator = operation._BinaryOperator;
			_OperatorRange = operation._OperatorRange;
		}

		IExpression IBinaryOperatorExpression.LeftSide { get { return _LeftSide; } }
		IExpression IBinaryOperatorExpression.RightSide { get { return _RightSide; } }
	}
}
