using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>&amp;x (C++), AddressOf x (Visual Basic).</summary>
	[Serializable]
	public class AddressOfExpression : WrappingExpression, IAddressOfExpression
	{
		public AddressOfExpression()
		{
		}
		public AddressOfExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AddressOfExpression; } }

		IExpression IAddressOfExpression.Expression { get { return Expression; } }
	}

	/// <summary>await x.</summary>
	[Serializable]
	public class AwaitExpression : WrappingExpression, IAwaitExpression
	{
		public AwaitExpression()
		{
		}
		public AwaitExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AwaitExpression; } }

		/// <summary>The awaited expression.</summary>
		public Expression SourceExpression
		{
			get { return Expression; }
			set { Expression = value; }
		}

		IExpression IAwaitExpression.SourceExpression { get { return Expression; } }
	}

	/// <summary>checked(x).</summary>
	[Serializable]
	public class CheckedExpression : WrappingExpression, ICheckedExpression
	{
		public CheckedExpression()
		{
		}
		public CheckedExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CheckedExpression; } }

		IExpression ICheckedExpression.Expression { get { return Expression; } }
	}

	/// <summary>unchecked(x).</summary>
	[Serializable]
	public class UncheckedExpression : WrappingExpression, IUncheckedExpression
	{
		public UncheckedExpression()
		{
		}
		public UncheckedExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.UncheckedExpression; } }

		IExpression IUncheckedExpression.Expression { get { return Expression; } }
	}

	/// <summary>sizeof(T): the type is the one part.</summary>
	[Serializable]
	public class SizeOfExpression : WrappingExpression, ISizeOfExpression
	{
		public SizeOfExpression()
		{
		}
		public SizeOfExpression(Expression typeReference)
			: base(typeReference)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SizeOfExpression; } }
		/// <summary>True when its operand is written in parentheses (sizeof(x), not sizeof x).</summary>
		public bool IsParenthizedExpression { get; set; }

		public Expression TypeReference
		{
			get { return Expression; }
			set { Expression = value; }
		}

		IExpression ISizeOfExpression.TypeReference { get { return Expression; } }
	}

	/// <summary>default(T): the type is the one part.</summary>
	[Serializable]
	public class DefaultValueExpression : WrappingExpression, IDefaultValueExpression
	{
		public DefaultValueExpression()
		{
		}
		public DefaultValueExpression(TypeReferenceExpression typeReference)
			: base(typeReference)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.DefaultValueExpression; } }

		public TypeReferenceExpression TypeReference
		{
			get { return Expression as TypeReferenceExpression; }
			set { Expression = value; }
		}

		ITypeReferenceExpression IDefaultValueExpression.TypeReference { get { return TypeReference; } }
	}

	/// <summary>TypeOf x Is T (Visual Basic): the expression, then the type.</summary>
	[Serializable]
	public class TypeOfIsExpression : TypeCastExpression, ITypeOfIsExpression
	{
		public TypeOfIsExpression()
		{
		}
		public TypeOfIsExpression(Expression expression, TypeReferenceExpression typeReference)
			: base(typeReference, expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfIsExpression; } }

		IExpression ITypeOfIsExpression.Expression { get { return Expression; } }
		ITypeReferenceExpression ITypeOfIsExpression.TypeReference { get { return TypeReference; } }
	}

	/// <summary>x as T.</summary>
	[Serializable]
	public partial class CastTargetExpression : TypeCastExpression, ICastTargetExpression
	{
		public CastTargetExpression()
		{
		}
		public CastTargetExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CastTargetExpression; } }

		/// <summary>The conversion function a Visual Basic cast is written with (CInt, CStr, ...), or null.</summary>
		public string CastKeyword { get; set; }
	}

	/// <summary>CType(x, T) (Visual Basic).</summary>
	[Serializable]
	public class CTypeExpression : TypeCastExpression, ICTypeExpression
	{
		public CTypeExpression()
		{
		}
		public CTypeExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CTypeExpression; } }
	}

	/// <summary>DirectCast(x, T) (Visual Basic).</summary>
	[Serializable]
	public class DirectCastExpression : TypeCastExpression, IDirectCastExpression
	{
		public DirectCastExpression()
		{
		}
		public DirectCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.DirectCastExpression; } }
	}

	/// <summary>++x or x++.</summary>
	[Serializable]
	public class UnaryIncrement : UnaryOperatorExpression, IUnaryIncrementExpression
	{
		public UnaryIncrement()
		{
			UnaryOperator = UnaryOperatorType.Increment;
		}
		public UnaryIncrement(Expression expression, bool isPostOperator)
			: base(UnaryOperatorType.Increment, expression, isPostOperator)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryIncrement; } }
	}

	/// <summary>--x or x--.</summary>
	[Serializable]
	public class UnaryDecrement : UnaryOperatorExpression, IUnaryDecrementExpression
	{
		public UnaryDecrement()
		{
			UnaryOperator = UnaryOperatorType.Decrement;
		}
		public UnaryDecrement(Expression expression, bool isPostOperator)
			: base(UnaryOperatorType.Decrement, expression, isPostOperator)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryDecrement; } }
	}

	/// <summary>x is T: the checked expression is the left side, the type the right side.</summary>
	[Serializable]
	public class TypeCheck : BinaryOperatorExpression, ITypeCheckExpression
	{
		public TypeCheck()
		{
			BinaryOperator = BinaryOperatorType.Is;
		}
		public TypeCheck(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.Is, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCheck; } }
	}

	/// <summary>x as T, or in Visual Basic TryCast(x, T) (IsIfOperator: If(x, y)).</summary>
	[Serializable]
	public class ConditionalTypeCast : BinaryOperatorExpression, IConditionalTypeCast
	{
		bool _IsIfOperator;

		public ConditionalTypeCast()
		{
		}
		public ConditionalTypeCast(Expression leftSide, Expression rightSide)
			: base(leftSide, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalTypeCast; } }

		public bool IsIfOperator
		{
			get { return _IsIfOperator; }
			set { _IsIfOperator = value; }
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ConditionalTypeCast cast = source as ConditionalTypeCast;
			if (cast != null)
				_IsIfOperator = cast._IsIfOperator;
		}
	}

	/// <summary>x ?? y.</summary>
	[Serializable]
	public class NullCoalescingExpression : BinaryOperatorExpression, INullCoalescingExpression
	{
		public NullCoalescingExpression()
		{
		}
		public NullCoalescingExpression(Expression leftSide, Expression rightSide)
			: base(leftSide, rightSide)
		{
			OperatorText = "??";
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NullCoalescingExpression; } }
	}

	/// <summary>key equals key, of a join clause.</summary>
	[Serializable]
	public class EqualsExpression : BinaryOperatorExpression, IEqualsExpression
	{
		public EqualsExpression()
		{
		}
		public EqualsExpression(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.ValueEquality, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.EqualsExpression; } }
	}

	/// <summary>x Is y (Visual Basic): the same object.</summary>
	[Serializable]
	public class Is : BinaryOperatorExpression, IIsExpression
	{
		public Is()
		{
		}
		public Is(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.IdentityEquality, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Is; } }
	}

	/// <summary>x IsNot y (Visual Basic): not the same object.</summary>
	[Serializable]
	public class IsNot : BinaryOperatorExpression, IIsNotExpression
	{
		public IsNot()
		{
		}
		public IsNot(Expression leftSide, Expression rightSide)
			: base(leftSide, BinaryOperatorType.IdentityInequality, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IsNot; } }
	}

	/// <summary>If(condition, falseValue) (Visual Basic): the value of condition unless it is Nothing.</summary>
	[Serializable]
	public class IfOperatorExpression : ConditionalExpression, IIfOperatorExpression
	{
		public IfOperatorExpression()
		{
		}
		public IfOperatorExpression(Expression condition, Expression falseExpression)
			: base(condition, null, falseExpression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IfOperatorExpression; } }
	}

	/// <summary>A member access operator standing alone (-&gt;, ::).</summary>
	[Serializable]
	public class MemberAccessExpression : Expression, IMemberAccessExpression
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.MemberAccessExpression; } }

		/// <summary>The With statement whose object the leading dot refers to, or null.</summary>
		public With ParentWith { get { return GetParent(LanguageElementType.With) as With; } }

		IWithStatement IMemberAccessExpression.ParentWith { get { return ParentWith; } }
	}

	/// <summary>An argument left out of an argument list (Visual Basic).</summary>
	[Serializable]
	public class EmptyArgumentExpression : Expression, IEmptyArgumentExpression
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.EmptyArgumentExpression; } }
	}

	/// <summary>{ a, b } standing for a collection's initializer: the arguments.</summary>
	[Serializable]
	public class ShortInitializeExpression : InitializerExpressionBase, IShortInitializeExpression
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.ShortInitializeExpression; } }
		/// <summary>The parentheses around the arguments (T x(1, 2)).</summary>
		public SourceRange ParensRange { get; private set; }
		public void SetParensRange(SourceRange range)
		{
			ParensRange = range;
		}

		public ExpressionCollection Arguments
		{
			get { return Initializers; }
			set { Initializers = value; }
		}
		public void AddArgument(Expression argument)
		{
			AddInitializer(argument);
		}
		public void AddArguments(ICollection arguments)
		{
			AddInitializers(arguments);
		}

		IExpressionCollection IShortInitializeExpression.Arguments { get { return Initializers; } }
		IExpressionCollection IWithArguments.Args { get { return Initializers; } }
	}

	/// <summary>A reference with a type character (name$ in Visual Basic).</summary>
	[Serializable]
	public class TypedElementReferenceExpression : ElementReferenceExpression, ITypedElementReferenceExpression
	{
		char _TypeCharacter;

		public TypedElementReferenceExpression()
		{
		}
		public TypedElementReferenceExpression(string name, char typeCharacter, SourceRange range)
			: base(name, range)
		{
			_TypeCharacter = typeCharacter;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypedElementReferenceExpression; } }

		public char TypeCharacter
		{
			get { return _TypeCharacter; }
			set { _TypeCharacter = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _TypeCharacter == ((TypedElementReferenceExpression)other)._TypeCharacter;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypedElementReferenceExpression reference = source as TypedElementReferenceExpression;
			if (reference != null)
				_TypeCharacter = reference._TypeCharacter;
		}
	}

	/// <summary>alias::Name; global::Name when IsGlobal.</summary>
	[Serializable]
	public class QualifiedAliasExpression : ElementReferenceExpression, IQualifiedAliasExpression
	{
		bool _IsGlobal;

		public QualifiedAliasExpression()
		{
		}
		public QualifiedAliasExpression(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedAliasExpression; } }

		public bool IsGlobal
		{
			get { return _IsGlobal; }
			set { _IsGlobal = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _IsGlobal == ((QualifiedAliasExpression)other)._IsGlobal;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QualifiedAliasExpression alias = source as QualifiedAliasExpression;
			if (alias != null)
				_IsGlobal = alias._IsGlobal;
		}
	}
}
