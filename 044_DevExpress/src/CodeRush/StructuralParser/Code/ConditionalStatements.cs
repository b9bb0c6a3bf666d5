using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement with a condition (its first part) and a body.</summary>
	[Serializable]
	public abstract class ConditionalStatement : ParentToSingleStatement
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
		/// <summary>C++: a variable declared as the condition (if (T* p = f())), a detail node; null for none.</summary>
		public BaseVariable ConditionVariable { get; private set; }
		public void SetCondition(BaseVariable variable)
		{
			if (ConditionVariable != null)
				RemoveDetailNode(ConditionVariable);
			ConditionVariable = variable;
			AddDetailNode(variable);
		}
	}

	/// <summary>
	/// if (condition) { body }. The else branch is not a part of the if: it is the Else (or
	/// ElseIf) that follows the if among its parent's nodes.
	/// </summary>
	[Serializable]
	public partial class If : ConditionalStatement, IIfStatement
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
		/// <summary>A single-line if (Visual Basic's If x Then y), with no End If.</summary>
		public bool IsOneLine { get; set; }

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
	public partial class Else : ParentToSingleStatement, IElseStatement
	{
		bool? _IsOneLine;
		/// <summary>Whether the else is part of a one-line if (If a Then b Else c): as set on it (a clone
		/// written apart from its If), else from the If it completes.</summary>
		public bool IsOneLine
		{
			set { _IsOneLine = value; }
			get
			{
				if (_IsOneLine.HasValue)
					return _IsOneLine.Value;
				for (LanguageElement previous = PreviousCodeSibling; previous != null; previous = previous.PreviousCodeSibling)
				{
					If owner = previous as If;
					if (owner != null && !(owner is ElseIf))
						return owner.IsOneLine;
				}
				return false;
			}
		}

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
		Expression _ToExpression;
		Expression _StepExpression;
		ExpressionCollection _NextExpressions;
		LanguageElement _ImplicitVariable;

		public For()
		{
			_Incrementors = CreateOwnedList<ExpressionCollection>();
			_NextExpressions = CreateOwnedList<ExpressionCollection>();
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

		/// <summary>Visual Basic: the end value (For i = 1 To 10), or null.</summary>
		public Expression ToExpression
		{
			get { return _ToExpression; }
			set { SetOwnedPart(ref _ToExpression, value); }
		}
		/// <summary>Visual Basic: the step (Step 2), or null.</summary>
		public Expression StepExpression
		{
			get { return _StepExpression; }
			set { SetOwnedPart(ref _StepExpression, value); }
		}
		/// <summary>Visual Basic: the counter the loop declares itself (For i As Integer = ...), or null.</summary>
		public LanguageElement ImplicitVariable
		{
			get { return _ImplicitVariable; }
			set { SetOwnedPart(ref _ImplicitVariable, value); }
		}
		/// <summary>Visual Basic: the variables named after Next.</summary>
		public ExpressionCollection NextExpressions
		{
			get { return _NextExpressions; }
			set { FillOwnedList(_NextExpressions, value); }
		}
		/// <summary>The variables named after Next; NodeList.Empty where Next names none.</summary>
		public NodeList NextExpressionList
		{
			get { return _NextExpressions.Count == 0 ? NodeList.Empty : _NextExpressions; }
		}
		public void AddNextExpression(Expression expression)
		{
			if (expression != null)
				_NextExpressions.Add(expression);
		}
		public void AddNextExpressions(ICollection expressions)
		{
			if (expressions != null)
				foreach (object expression in expressions)
					AddNextExpression(expression as Expression);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_ImplicitVariable);
			foreach (LanguageElement initializer in _Initializers)
				parts.Add(initializer);
			base.GetOwnedParts(parts);
			parts.Add(_ToExpression);
			parts.Add(_StepExpression);
			foreach (Expression incrementor in _Incrementors)
				parts.Add(incrementor);
			foreach (Expression next in _NextExpressions)
				parts.Add(next);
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
			index = _NextExpressions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_NextExpressions, index, newElement as Expression);
			if (_ToExpression == oldElement)
				_ToExpression = newElement as Expression;
			else if (_StepExpression == oldElement)
				_StepExpression = newElement as Expression;
			else if (_ImplicitVariable == oldElement)
				_ImplicitVariable = newElement;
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
			_NextExpressions = CloneOwnedList(statement, statement == null ? null : statement._NextExpressions);
			if (statement == null)
				return;
			_ToExpression = GetClonedNode(statement, statement._ToExpression) as Expression;
			_StepExpression = GetClonedNode(statement, statement._StepExpression) as Expression;
			_ImplicitVariable = GetClonedNode(statement, statement._ImplicitVariable);
		}

		IElementCollection IForStatement.Initializers { get { return new IElementCollection(_Initializers); } }
		IExpression IForStatement.Condition { get { return Condition; } }
		IExpressionCollection IForStatement.Incrementors { get { return _Incrementors; } }
		IExpression IForStatement.ToExpression { get { return _ToExpression; } }
		IExpression IForStatement.StepExpression { get { return _StepExpression; } }
		IElement IForStatement.ImplicitVariable { get { return _ImplicitVariable; } }
		IExpressionCollection IForStatement.NextExpressions { get { return _NextExpressions; } }
	}

	/// <summary>
	/// foreach (loopVariable in expression) { body }: the loop variable, the walked collection
	/// (the statement's Expression), then in Visual Basic the variable after Next.
	/// </summary>
	[Serializable]
	public class ForEach : ParentToSingleStatement, IForEachStatement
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
		IElement IForEachStatement.LoopVariable { get { return _LoopVariable; } }
		IExpression IForEachStatement.NextExpression { get { return _NextExpression; } }
	}
}
