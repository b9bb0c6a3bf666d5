using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A query collection reference (Visual Basic): the queried source, and the other sources the query walks.</summary>
	public interface IQueryableCollectionReferenceExpression : IExpression
	{
		IExpression Expression { get; }
		IExpressionCollection AdditionalExpressions { get; }
	}

	/// <summary>An anonymous method standing for a constructor call.</summary>
	public interface IAnonymousConstructorExpression : IAnonymousMethodExpression
	{
	}

	/// <summary>A reference to an anonymous type (new { A = 1 }).</summary>
	public interface IAnonymousTypeReferenceExpression : ITypeReferenceExpression
	{
		IAnonymousTypeElement AnonymousType { get; }
	}

	/// <summary>One array of a ReDim statement: the array, then its new bounds (the modifiers), as parts.</summary>
	[Serializable]
	public class ReDimExpression : Expression, IReDimExpression
	{
		Expression _Expression;
		LanguageElementCollection _Modifiers = new LanguageElementCollection();

		public override LanguageElementType ElementType { get { return LanguageElementType.ReDimExpression; } }

		/// <summary>The array that gets new bounds.</summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}
		/// <summary>The new bounds (array name modifiers).</summary>
		public LanguageElementCollection Modifiers { get { return _Modifiers; } }
		public void AddModifier(LanguageElement modifier)
		{
			if (modifier == null)
				return;
			_Modifiers.Add(modifier);
			UpdateOwnedParts();
		}
		public void AddModifiers(ICollection modifiers)
		{
			if (modifiers == null)
				return;
			foreach (object modifier in modifiers)
				if (modifier is LanguageElement)
					_Modifiers.Add(modifier);
			UpdateOwnedParts();
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Expression);
			foreach (LanguageElement modifier in _Modifiers)
				parts.Add(modifier);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Expression == oldElement)
			{
				_Expression = newElement as Expression;
				return;
			}
			int index = _Modifiers.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				_Modifiers.RemoveAt(index);
			else
				_Modifiers[index] = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ReDimExpression expression = source as ReDimExpression;
			_Modifiers = new LanguageElementCollection();
			if (expression == null)
				return;
			_Expression = GetClonedNode(expression, expression._Expression) as Expression;
			foreach (LanguageElement modifier in expression._Modifiers)
				_Modifiers.Add(GetClonedNode(expression, modifier));
		}

		IExpression IReDimExpression.Expression { get { return _Expression; } }
		ICollection IReDimExpression.Modifiers { get { return _Modifiers; } }
	}

	/// <summary>MyClass (Visual Basic): the current instance, calling members as this class declares them.</summary>
	[Serializable]
	public class MyClassExpression : ThisReferenceExpression, IMyClassExpression
	{
		public MyClassExpression()
			: base("MyClass")
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MyClassExpression; } }
	}

	/// <summary>A type reference written in parentheses: the inner expression is its part.</summary>
	[Serializable]
	public class ParenthesizedTypeReferenceExpression : TypeReferenceExpression, IParenthesizedExpression
	{
		Expression _Expression;

		public override LanguageElementType ElementType { get { return LanguageElementType.ParenthesizedTypeReferenceExpression; } }

		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}
		public override string Name
		{
			get { return _Expression != null ? _Expression.Name : base.Name; }
			set { base.Name = value; }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_Expression == oldElement)
				_Expression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ParenthesizedTypeReferenceExpression expression = source as ParenthesizedTypeReferenceExpression;
			if (expression != null)
				_Expression = GetClonedNode(expression, expression._Expression) as Expression;
		}

		IExpression IParenthesizedExpression.Expression { get { return _Expression; } }
	}

	/// <summary>Function(x) x * 2 (Visual Basic): a lambda, with the type written after As, if any.</summary>
	[Serializable]
	public class LambdaFunctionExpression : LambdaExpression
	{
		TypeReferenceExpression _Type;

		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaFunctionExpression; } }

		/// <summary>The result type written after As, or null.</summary>
		public TypeReferenceExpression Type
		{
			get { return _Type; }
			set { SetOwnedPart(ref _Type, value); }
		}
		public void SetType(TypeReferenceExpression type)
		{
			Type = type;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_Type);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_Type == oldElement)
				_Type = newElement as TypeReferenceExpression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LambdaFunctionExpression lambda = source as LambdaFunctionExpression;
			if (lambda != null)
				_Type = GetClonedNode(lambda, lambda._Type) as TypeReferenceExpression;
		}
	}

	/// <summary>An anonymous method that stands for a constructor call.</summary>
	[Serializable]
	public class AnonymousConstructorExpression : AnonymousMethodExpression, IAnonymousConstructorExpression
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.AnonymousConstructorExpression; } }
	}

	/// <summary>
	/// The source of a Visual Basic query call (Select, Where, OrderBy) made from a query: the
	/// queried collection, the type of its items, and the other sources the query walks.
	/// </summary>
	[Serializable]
	public class QueryableCollectionReferenceExpression : WrappingExpression, IQueryableCollectionReferenceExpression
	{
		TypeReferenceExpression _Type;
		ExpressionCollection _AdditionalExpressions;

		public QueryableCollectionReferenceExpression()
		{
			_AdditionalExpressions = CreateOwnedList<ExpressionCollection>();
		}
		public QueryableCollectionReferenceExpression(Expression expression, TypeReferenceExpression type)
			: this()
		{
			Expression = expression;
			Type = type;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QueryableCollectionReferenceExpression; } }

		/// <summary>The type of the items, or null.</summary>
		public TypeReferenceExpression Type
		{
			get { return _Type; }
			set { SetOwnedPart(ref _Type, value); }
		}
		public ExpressionCollection AdditionalExpressions
		{
			get { return _AdditionalExpressions; }
			set { FillOwnedList(_AdditionalExpressions, value); }
		}
		public void AddAdditionalExpression(Expression expression)
		{
			if (expression != null)
				_AdditionalExpressions.Add(expression);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_Type);
			foreach (Expression expression in _AdditionalExpressions)
				parts.Add(expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_Type == oldElement)
				_Type = newElement as TypeReferenceExpression;
			int index = _AdditionalExpressions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_AdditionalExpressions, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QueryableCollectionReferenceExpression expression = source as QueryableCollectionReferenceExpression;
			_AdditionalExpressions = CloneOwnedList(expression, expression == null ? null : expression._AdditionalExpressions);
			if (expression != null)
				_Type = GetClonedNode(expression, expression._Type) as TypeReferenceExpression;
		}

		IExpression IQueryableCollectionReferenceExpression.Expression { get { return Expression; } }
		IExpressionCollection IQueryableCollectionReferenceExpression.AdditionalExpressions { get { return _AdditionalExpressions; } }
	}

	/// <summary>delete p (C++): the deleted expression is its part.</summary>
	[Serializable]
	public class DeleteExpression : WrappingExpression, IDeleteExpression
	{
		public DeleteExpression()
		{
		}
		public DeleteExpression(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.DeleteExpression; } }

		IExpression IDeleteExpression.Expression { get { return Expression; } }
	}

	/// <summary>Several expressions standing as one (a, b): they are its parts, in order.</summary>
	[Serializable]
	public class ComplexExpression : Expression, IComplexExpression
	{
		ExpressionCollection _Expressions;

		public ComplexExpression()
		{
			_Expressions = CreateOwnedList<ExpressionCollection>();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ComplexExpression; } }

		public ExpressionCollection Expressions
		{
			get { return _Expressions; }
			set { FillOwnedList(_Expressions, value); }
		}
		public void AddExpression(Expression expression)
		{
			if (expression != null)
				_Expressions.Add(expression);
		}
		public void AddExpressions(ICollection expressions)
		{
			if (expressions != null)
				foreach (object expression in expressions)
					AddExpression(expression as Expression);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (Expression expression in _Expressions)
				parts.Add(expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			int index = _Expressions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Expressions, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ComplexExpression expression = source as ComplexExpression;
			_Expressions = CloneOwnedList(expression, expression == null ? null : expression._Expressions);
		}

		IExpressionCollection IComplexExpression.Expressions { get { return _Expressions; } }
	}

	/// <summary>A reference to a range variable of an Aggregate query (Visual Basic).</summary>
	[Serializable]
	public class AggregateElementReferenceExpression : ElementReferenceExpression
	{
		public AggregateElementReferenceExpression()
		{
		}
		public AggregateElementReferenceExpression(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateElementReferenceExpression; } }
	}

	/// <summary>A call made by an Aggregate query (Visual Basic): what is called is the query's source call.</summary>
	[Serializable]
	public class AggregateMethodCallExpression : MethodCallExpression
	{
		public AggregateMethodCallExpression()
		{
		}
		public AggregateMethodCallExpression(MethodCallExpression qualifier)
			: base(qualifier)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateMethodCallExpression; } }
	}

	/// <summary>A collection initializer (new List&lt;int&gt; { 1, 2 }; From { 1, 2 } in Visual Basic).</summary>
	[Serializable]
	public class ObjectCollectionInitializer : ObjectInitializerExpression
	{
		public ObjectCollectionInitializer()
		{
		}
		public ObjectCollectionInitializer(ICollection initializers)
			: base(initializers)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCollectionInitializer; } }
	}

	/// <summary>A query clause built on one expression (Take 5, Skip While x &gt; 0; Visual Basic).</summary>
	[Serializable]
	public abstract class SingleExpressionQueryExpression : SinglePartQueryExpression
	{
		protected SingleExpressionQueryExpression()
		{
		}
		protected SingleExpressionQueryExpression(Expression expression)
		{
			Expression = expression;
		}

		public Expression Expression
		{
			get { return Part as Expression; }
			set { Part = value; }
		}
	}

	/// <summary>Take count.</summary>
	[Serializable]
	public class TakeExpression : SingleExpressionQueryExpression
	{
		public TakeExpression()
		{
		}
		public TakeExpression(Expression count)
			: base(count)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TakeExpression; } }
	}

	/// <summary>Skip count.</summary>
	[Serializable]
	public class SkipExpression : SingleExpressionQueryExpression
	{
		public SkipExpression()
		{
		}
		public SkipExpression(Expression count)
			: base(count)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SkipExpression; } }
	}

	/// <summary>Take While condition.</summary>
	[Serializable]
	public class TakeWhileExpression : SingleExpressionQueryExpression
	{
		public TakeWhileExpression()
		{
		}
		public TakeWhileExpression(Expression condition)
			: base(condition)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TakeWhileExpression; } }
	}

	/// <summary>Skip While condition.</summary>
	[Serializable]
	public class SkipWhileExpression : SingleExpressionQueryExpression
	{
		public SkipWhileExpression()
		{
		}
		public SkipWhileExpression(Expression condition)
			: base(condition)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SkipWhileExpression; } }
	}

	/// <summary>Distinct.</summary>
	[Serializable]
	public class DistinctExpression : QueryExpressionBase
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.DistinctExpression; } }
	}
}
