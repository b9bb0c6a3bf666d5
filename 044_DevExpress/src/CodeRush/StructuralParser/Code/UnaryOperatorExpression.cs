using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An operator applied to one operand (-a, !a, i++); the name is the operator as C# writes it.</summary>
	[Serializable]
	public class UnaryOperatorExpression : OperatorExpression, IUnaryOperatorExpression
	{
		Expression _Expression;
		UnaryOperatorType _UnaryOperator;
		bool _IsPostOperator;
		SourceRange _OperatorRange;

		public UnaryOperatorExpression()
		{
		}
		public UnaryOperatorExpression(Expression expression)
		{
			Expression = expression;
		}
		public UnaryOperatorExpression(UnaryOperatorType unaryOperator, Expression expression, bool isPostOperator)
		{
			Expression = expression;
			UnaryOperator = unaryOperator;
			_IsPostOperator = isPostOperator;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryOperatorExpression; } }

		/// <summary>The operand.</summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}
		public UnaryOperatorType UnaryOperator
		{
			get { return _UnaryOperator; }
			set
			{
				_UnaryOperator = value;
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
		/// <summary>True when the operator follows its operand (i++).</summary>
		public bool IsPostOperator
		{
			get { return _IsPostOperator; }
			set { _IsPostOperator = value; }
		}

		/// <summary>The overloadable operator a unary operator calls; None where a class can't overload it (*, &amp;).</summary>
		public static OperatorType GetOverloadableOperatorType(UnaryOperatorType unaryOperator)
		{
			switch (unaryOperator)
			{
				case UnaryOperatorType.UnaryPlus: return OperatorType.Add;
				case UnaryOperatorType.UnaryNegation: return OperatorType.Subtract;
				case UnaryOperatorType.LogicalInversion: return OperatorType.LogicalNot;
				case UnaryOperatorType.BitwiseNot: return OperatorType.OnesComplement;
				case UnaryOperatorType.Increment: return OperatorType.Increment;
				case UnaryOperatorType.Decrement: return OperatorType.Decrement;
			}
			return OperatorType.None;
		}
		public static string GetOperatorText(UnaryOperatorType unaryOperator)
		{
			switch (unaryOperator)
			{
				case UnaryOperatorType.UnaryPlus: return "+";
				case UnaryOperatorType.UnaryNegation: return "-";
				case UnaryOperatorType.LogicalInversion: return "!";
				case UnaryOperatorType.BitwiseNot: return "~";
				case UnaryOperatorType.Increment: return "++";
				case UnaryOperatorType.Decrement: return "--";
				case UnaryOperatorType.Dereference: return "*";
				case UnaryOperatorType.AddressOf: return "&";
			}
			return string.Empty;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Expression == oldElement)
				_Expression = newElement as Expression;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			UnaryOperatorExpression operation = (UnaryOperatorExpression)other;
			return _UnaryOperator == operation._UnaryOperator && _IsPostOperator == operation._IsPostOperator;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			UnaryOperatorExpression operation = source as UnaryOperatorExpression;
			if (operation == null)
				return;
			_Expression = GetClonedNode(operation, operation._Expression) as Expression;
			_UnaryOperator = operation._UnaryOperator;
			_IsPostOperator = operation._IsPostOperator;
			_OperatorRange = operation._OperatorRange;
		}

		IExpression IUnaryOperatorExpression.Expression { get { return _Expression; } }
	}

	/// <summary>The logical negation of an expression (!a in C#, Not a in Visual Basic).</summary>
	[Serializable]
	public class LogicalInversion : UnaryOperatorExpression, ILogicalInversionExpression
	{
		public LogicalInversion()
		{
			UnaryOperator = UnaryOperatorType.LogicalInversion;
		}
		public LogicalInversion(Expression expression)
			: base(UnaryOperatorType.LogicalInversion, expression, false)
		{
		}
		public LogicalInversion(Expression expression, bool isPostOperator)
			: base(UnaryOperatorType.LogicalInversion, expression, isPostOperator)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LogicalInversion; } }
	}
}
