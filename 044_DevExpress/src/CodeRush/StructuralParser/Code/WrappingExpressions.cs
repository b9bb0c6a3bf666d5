using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An expression built around one inner expression (parentheses, ref/out, a cast's target).</summary>
	[Serializable]
	public abstract class WrappingExpression : Expression
	{
		Expression _Expression;

		protected WrappingExpression()
		{
		}
		protected WrappingExpression(Expression expression)
		{
			Expression = expression;
		}

		/// <summary>The inner expression.</summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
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
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			WrappingExpression wrapping = source as WrappingExpression;
			if (wrapping != null)
				_Expression = GetClonedNode(wrapping, wrapping._Expression) as Expression;
		}
	}

	/// <summary>(expression).</summary>
	[Serializable]
	public class ParenthesizedExpression : WrappingExpression, IParenthesizedExpression
	{
		public ParenthesizedExpression()
		{
		}
		public ParenthesizedExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ParenthesizedExpression; } }

		IExpression IParenthesizedExpression.Expression { get { return Expression; } }
	}

	/// <summary>An argument passed with ref or out (ref x, out y).</summary>
	[Serializable]
	public class ArgumentDirectionExpression : WrappingExpression, IArgumentDirectionExpression
	{
		ArgumentDirection _Direction;

		public ArgumentDirectionExpression()
		{
		}
		public ArgumentDirectionExpression(ArgumentDirection direction, Expression expression)
			: base(expression)
		{
			_Direction = direction;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ArgumentDirectionExpression; } }

		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _Direction == ((ArgumentDirectionExpression)other)._Direction;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArgumentDirectionExpression argument = source as ArgumentDirectionExpression;
			if (argument != null)
				_Direction = argument._Direction;
		}

		IExpression IArgumentDirectionExpression.Expression { get { return Expression; } }
	}

	/// <summary>typeof(T): the type reference is the inner expression.</summary>
	[Serializable]
	public class TypeOfExpression : WrappingExpression, ITypeOfExpression
	{
		public TypeOfExpression()
		{
		}
		public TypeOfExpression(TypeReferenceExpression typeReference)
			: base(typeReference)
		{
		}
		/// <summary>The type of an expression (C++: typeid(x)).</summary>
		public TypeOfExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfExpression; } }

		public TypeReferenceExpression TypeReference
		{
			get { return Expression as TypeReferenceExpression; }
			set { Expression = value; }
		}

		ITypeReferenceExpression ITypeOfExpression.TypeReference { get { return TypeReference; } }
	}

	/// <summary>(T)target: the type reference, then the target.</summary>
	[Serializable]
	public class TypeCastExpression : WrappingExpression, ITypeCastExpression
	{
		TypeReferenceExpression _TypeReference;

		public TypeCastExpression()
		{
		}
		public TypeCastExpression(TypeReferenceExpression typeReference, Expression target)
		{
			TypeReference = typeReference;
			Target = target;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCastExpression; } }

		public TypeReferenceExpression TypeReference
		{
			get { return _TypeReference; }
			set { SetOwnedPart(ref _TypeReference, value); }
		}
		/// <summary>The expression that is cast.</summary>
		public Expression Target
		{
			get { return Expression; }
			set { Expression = value; }
		}
		public void SetTypeReference(TypeReferenceExpression typeReference)
		{
			TypeReference = typeReference;
		}
		public void SetTarget(Expression target)
		{
			Target = target;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_TypeReference);
			base.GetOwnedParts(parts);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_TypeReference == oldElement)
				_TypeReference = newElement as TypeReferenceExpression;
			else
				base.ReplaceOwnedReference(oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeCastExpression cast = source as TypeCastExpression;
			if (cast != null)
				_TypeReference = GetClonedNode(cast, cast._TypeReference) as TypeReferenceExpression;
		}

		ITypeReferenceExpression ITypeCastExpression.TypeReference { get { return _TypeReference; } }
		IExpression ITypeCastExpression.Target { get { return Expression; } }
	}

	/// <summary>source[arguments]: the indexed expression, then the arguments.</summary>
	[Serializable]
	public partial class IndexerExpression : Expression, IIndexerExpression, IHasArguments, IHasQualifier
	{
		Expression _Qualifier;
		ExpressionCollection _Arguments;
		bool _IsExclamationOperator;

		public IndexerExpression()
		{
			_Arguments = CreateOwnedList<ExpressionCollection>();
		}
		public IndexerExpression(Expression qualifier)
			: this()
		{
			Qualifier = qualifier;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IndexerExpression; } }

		/// <summary>The indexed expression.</summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetOwnedPart(ref _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			get { return _Arguments; }
			set { FillOwnedList(_Arguments, value); }
		}
		/// <summary>True for a Visual Basic dictionary access (source!key).</summary>
		public bool IsExclamationOperator
		{
			get { return _IsExclamationOperator; }
			set { _IsExclamationOperator = value; }
		}
		public int ArgumentsCount { get { return _Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				_Arguments.Add(argument);
		}
		public void AddArguments(ICollection arguments)
		{
			if (arguments != null)
				_Arguments.AddRange(arguments);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Qualifier);
			foreach (Expression argument in _Arguments)
				parts.Add(argument);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Qualifier == oldElement)
				_Qualifier = newElement as Expression;
			int index = _Arguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Arguments, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			IndexerExpression indexer = source as IndexerExpression;
			_Qualifier = indexer == null ? null : GetClonedNode(indexer, indexer._Qualifier) as Expression;
			_IsExclamationOperator = indexer != null && indexer._IsExclamationOperator;
			_Arguments = CloneOwnedList(indexer, indexer == null ? null : indexer._Arguments);
		}

		IExpressionCollection IIndexerExpression.Arguments { get { return _Arguments; } }
		IExpressionCollection IWithArguments.Args { get { return _Arguments; } }
		IExpression IWithSource.Source { get { return _Qualifier; } }
	}
}
