using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement with a condition (its first part) and a body.</summary>
	[Serializable]
	public abstract class ConditionalStatement : ParentingStatement
	{
		protected ConditionalStatement()
		{
		}
		protected ConditionalStatement(Expression condition)
		{
			Condition = condition;
		}

		/// <summary>The condition; the same part as Expression.</summary>
		public Expression Condition
		{
			get { return Expression; }
			set { Expression = value; }
		}
		public void SetCondition(Expression condition)
		{
			Condition = condition;
		}
	}

	/// <summary>
	/// if (condition) { body }. The else branch is not a part of the if: it is the Else (or
	/// ElseIf) that follows the if among its parent's nodes.
	/// </summary>
	[Serializable]
	public class If : ConditionalStatement, IIfStatement
	{
		public If()
		{
		}
		public If(Expression condition)
			: base(condition)
		{
		}
		/// <summary>An if whose body holds the given statements.</summary>
		public If(Expression condition, ICollection statements)
			: base(condition)
		{
			if (statements != null)
				foreach (LanguageElement statement in statements)
					AddNode(statement);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.If; } }

		/// <summary>The Else or ElseIf that completes this if, or null.</summary>
		public Statement ElseStatement
		{
			get
			{
				Statement next = NextSibling as Statement;
				return next is Else || next is ElseIf ? next : null;
			}
		}
		public bool HasElseStatement { get { return ElseStatement != null; } }

		IExpression IIfStatement.Condition { get { return Condition; } }
		IStatement IIfStatement.ElseStatement { get { return ElseStatement; } }
	}

	/// <summary>else if (condition) { body }, following an If or another ElseIf.</summary>
	[Serializable]
	public class ElseIf : If, IElseIfStatement
	{
		public ElseIf()
		{
		}
		public ElseIf(Expression condition)
			: base(condition)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElseIf; } }
		public override bool CompletesPrevious { get { return true; } }
	}

	/// <summary>else { body }, following an If or an ElseIf.</summary>
	[Serializable]
	public class Else : ParentingStatement, IElseStatement
	{
		public Else()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Else; } }
		public override bool CompletesPrevious { get { return true; } }

		/// <summary>The If or ElseIf this else completes, or null.</summary>
		public If ParentIf { get { return PreviousSibling as If; } }
	}

	/// <summary>while (condition) { body }</summary>
	[Serializable]
	public class While : ConditionalStatement, IWhileStatement
	{
		public While()
		{
		}
		public While(Expression condition)
			: base(condition)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.While; } }

		IExpression IWhileStatement.Condition { get { return Condition; } }
	}

	/// <summary>do { body } while (condition);</summary>
	[Serializable]
	public class Do : ConditionalStatement, IDoStatement
	{
		public Do()
		{
		}
		public Do(Expression condition)
			: base(condition)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Do; } }

		IExpression IDoStatement.Condition { get { return Condition; } }
	}

	/// <summary>
	/// for (initializers; condition; incrementors) { body }. The initializers (variables or
	/// expressions) come first among the parts, then the condition, then the incrementors.
	/// </summary>
	[Serializable]
	public class For : ConditionalStatement, IForStatement
	{
		LanguageElementCollection _Initializers = new LanguageElementCollection();
		ExpressionCollection _Incrementors;

		public For()
		{
			_Incrementors = CreateOwnedList<ExpressionCollection>();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.For; } }

		public LanguageElementCollection Initializers { get { return _Initializers; } }
		public void AddInitializer(LanguageElement initializer)
		{
			if (initializer == null)
				return;
			_Initializers.Add(initializer);
			UpdateOwnedParts();
		}
		public void AddInitializers(ICollection initializers)
		{
			if (initializers != null)
				foreach (LanguageElement initializer in initializers)
					AddInitializer(initializer);
		}
		public ExpressionCollection Incrementors
		{
			get { return _Incrementors; }
			set { FillOwnedList(_Incrementors, value); }
		}
		public void AddIncrementor(Expression incrementor)
		{
			if (incrementor != null)
				_Incrementors.Add(incrementor);
		}
		public void AddIncrementors(ICollection incrementors)
		{
			if (incrementors != null)
				foreach (object incrementor in incrementors)
					AddIncrementor(incrementor as Expression);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (LanguageElement initializer in _Initializers)
				parts.Add(initializer);
			base.GetOwnedParts(parts);
			foreach (Expression incrementor in _Incrementors)
				parts.Add(incrementor);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			int index = _Initializers.IndexOf(oldElement);
			if (index >= 0)
			{
				if (newElement == null)
					_Initializers.RemoveAt(index);
				else
					_Initializers[index] = newElement;
			}
			index = _Incrementors.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Incrementors, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			For statement = source as For;
			_Initializers = new LanguageElementCollection();
			if (statement != null)
				foreach (LanguageElement initializer in statement._Initializers)
					_Initializers.Add(GetClonedNode(statement, initializer));
			_Incrementors = CloneOwnedList(statement, statement == null ? null : statement._Incrementors);
		}

		IElementCollection IForStatement.Initializers { get { return new IElementCollection(_Initializers); } }
		IExpression IForStatement.Condition { get { return Condition; } }
		IExpressionCollection IForStatement.Incrementors { get { return _Incrementors; } }
	}

	/// <summary>
	/// foreach (loopVariable in expression) { body }: the loop variable, the walked collection
	/// (the statement's Expression), then in Visual Basic the variable after Next.
	/// </summary>
	[Serializable]
	public class ForEach : ParentingStatement, IForEachStatement
	{
		LanguageElement _LoopVariable;
		Expression _NextExpression;

		public ForEach()
		{
		}
		public ForEach(LanguageElement loopVariable, Expression expression)
		{
			LoopVariable = loopVariable;
			Expression = expression;
		}
		public ForEach(LanguageElement loopVariable, Expression expression, Expression nextExpression)
			: this(loopVariable, expression)
		{
			NextExpression = nextExpression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ForEach; } }

		/// <summary>The variable that takes each item (a declaration, or a reference to an existing variable).</summary>
		public LanguageElement LoopVariable
		{
			get { return _LoopVariable; }
			set { SetOwnedPart(ref _LoopVariable, value); }
		}
		/// <summary>The variable named after Next in Visual Basic, or null.</summary>
		public Expression NextExpression
		{
			get { return _NextExpression; }
			set { SetOwnedPart(ref _NextExpression, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_LoopVariable);
			base.GetOwnedParts(parts);
			parts.Add(_NextExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_LoopVariable == oldElement)
				_LoopVariable = newElement;
			else if (_NextExpression == oldElement)
				_NextExpression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ForEach statement = source as ForEach;
			if (statement == null)
				return;
			_LoopVariable = GetClonedNode(statement, statement._LoopVariable);
			_NextExpression = GetClonedNode(statement, statement._NextExpression) as Expression;
		}

		IExpression IForEachStatement.Expression { get { return Expression; } }
	}
}
