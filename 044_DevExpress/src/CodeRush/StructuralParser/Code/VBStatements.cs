using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>What an Exit statement leaves (Exit Do, Exit For, Exit Sub, ...), or a break.</summary>
	public enum ExitKind
	{
		Unknown,
		Do,
		For,
		While,
		Select,
		Try,
		Sub,
		Function,
		Property,
		/// <summary>A break written as an exit (C#'s break out of a loop or a switch).</summary>
		Break,
		Return,
		Switch = Select,
		ExitSub = Sub,
		ExitMethod = Function
	}

	/// <summary>Exit Do / For / While / Select / Sub / Function / Property (Visual Basic).</summary>
	[Serializable]
	public class Exit : FlowBreak, IExitStatement
	{
		ExitKind _ExitKind;

		public Exit()
		{
		}
		public Exit(ExitKind exitKind)
		{
			_ExitKind = exitKind;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Exit; } }

		public ExitKind ExitKind
		{
			get { return _ExitKind; }
			set { _ExitKind = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _ExitKind == ((Exit)other)._ExitKind;
		}

		/// <summary>Whether the element is the kind of construct this exit leaves (Exit For: a For or For Each).</summary>
		public bool MatchesExitKind(LanguageElement element)
		{
			if (element == null)
				return false;
			switch (_ExitKind)
			{
				case ExitKind.Do: return element.ElementType == LanguageElementType.Do;
				case ExitKind.For: return element.ElementType == LanguageElementType.For || element.ElementType == LanguageElementType.ForEach;
				case ExitKind.While: return element.ElementType == LanguageElementType.While;
				case ExitKind.Select: return element.ElementType == LanguageElementType.Switch;
				case ExitKind.Try: return element.ElementType == LanguageElementType.Try || element.ElementType == LanguageElementType.Catch || element.ElementType == LanguageElementType.Finally;
				case ExitKind.Sub:
				case ExitKind.Function: return element.ElementType == LanguageElementType.Method;
				case ExitKind.Property: return element.ElementType == LanguageElementType.Property || element.ElementType == LanguageElementType.Get || element.ElementType == LanguageElementType.Set;
				case ExitKind.Break: return element.IsLoop || element.ElementType == LanguageElementType.Switch;
				case ExitKind.Return: return element is Member;
			}
			return false;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Exit statement = source as Exit;
			if (statement != null)
				_ExitKind = statement._ExitKind;
		}
	}

	/// <summary>Stop (Visual Basic): breaks into the debugger.</summary>
	[Serializable]
	public class Stop : Statement, IStopStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Stop; } }
	}

	/// <summary>RaiseEvent Name(arguments) (Visual Basic): the call of the event is its part.</summary>
	[Serializable]
	public class RaiseEvent : SingleExpressionStatement
	{
		public RaiseEvent()
		{
		}
		public RaiseEvent(Expression eventCall)
			: base(eventCall)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.RaiseEvent; } }
	}

	/// <summary>The option an Option statement sets (Visual Basic).</summary>
	public enum OptionType
	{
		Explicit,
		Strict,
		Compare,
		Infer
	}

	/// <summary>The value an Option statement gives its option (On, Off; Binary, Text for Option Compare).</summary>
	public enum OptionState
	{
		On,
		Off,
		Binary,
		Text
	}

	/// <summary>Option Strict On, Option Compare Text, ... (Visual Basic).</summary>
	[Serializable]
	public class OptionStatement : Statement
	{
		OptionType _Type;
		OptionState _State;

		public OptionStatement()
		{
		}
		public OptionStatement(OptionType type, OptionState state)
		{
			_Type = type;
			_State = state;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.OptionStatement; } }

		public OptionType Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
		public OptionState State
		{
			get { return _State; }
			set { _State = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			OptionStatement option = (OptionStatement)other;
			return _Type == option._Type && _State == option._State;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OptionStatement option = source as OptionStatement;
			if (option == null)
				return;
			_Type = option._Type;
			_State = option._State;
		}
	}

	/// <summary>unsafe { body }.</summary>
	[Serializable]
	public class UnsafeStatement : ParentingStatement, IUnsafeStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.UnsafeStatement; } }
	}

	/// <summary>ReDim [Preserve] a(10), b(5) (Visual Basic): one ReDimExpression for each array.</summary>
	[Serializable]
	public class ReDim : Statement, IReDimStatement
	{
		ExpressionCollection _Expressions;
		bool _Preserve;

		public ReDim()
		{
			_Expressions = CreateOwnedList<ExpressionCollection>();
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ReDim; } }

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
		/// <summary>ReDim Preserve: the values already held are kept.</summary>
		public bool Preserve
		{
			get { return _Preserve; }
			set { _Preserve = value; }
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
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _Preserve == ((ReDim)other)._Preserve;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ReDim statement = source as ReDim;
			_Expressions = CloneOwnedList(statement, statement == null ? null : statement._Expressions);
			if (statement != null)
				_Preserve = statement._Preserve;
		}

		IExpressionCollection IReDimStatement.Expressions { get { return _Expressions; } }
	}

	/// <summary>
	/// One clause of a Visual Basic Case: a value (Case 1), a range (Case 1 To 5: the start and
	/// end expressions) or a comparison (Case Is &gt; 10: the operator and the start expression).
	/// </summary>
	[Serializable]
	public class CaseClause : Statement, ICaseClauseStatement
	{
		Expression _StartExpression;
		Expression _EndExpression;
		string _ComparisonOperator;

		public CaseClause()
		{
		}
		public CaseClause(Expression startExpression, Expression endExpression)
		{
			StartExpression = startExpression;
			EndExpression = endExpression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClause; } }

		public Expression StartExpression
		{
			get { return _StartExpression; }
			set { SetOwnedPart(ref _StartExpression, value); }
		}
		/// <summary>The end of a range (the 5 of 1 To 5), or null.</summary>
		public Expression EndExpression
		{
			get { return _EndExpression; }
			set { SetOwnedPart(ref _EndExpression, value); }
		}
		/// <summary>The operator of a comparison clause (the &gt; of Is &gt; 10), or null.</summary>
		public string ComparisonOperator
		{
			get { return _ComparisonOperator; }
			set { _ComparisonOperator = value; }
		}
		public bool IsRangeCheckClause { get { return _EndExpression != null; } }
		public bool IsComparisonClause { get { return !string.IsNullOrEmpty(_ComparisonOperator); } }

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_StartExpression);
			parts.Add(_EndExpression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_StartExpression == oldElement)
				_StartExpression = newElement as Expression;
			else if (_EndExpression == oldElement)
				_EndExpression = newElement as Expression;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _ComparisonOperator == ((CaseClause)other)._ComparisonOperator;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CaseClause clause = source as CaseClause;
			if (clause == null)
				return;
			_StartExpression = GetClonedNode(clause, clause._StartExpression) as Expression;
			_EndExpression = GetClonedNode(clause, clause._EndExpression) as Expression;
			_ComparisonOperator = clause._ComparisonOperator;
		}

		IExpression ICaseClauseStatement.StartExpression { get { return _StartExpression; } }
		IExpression ICaseClauseStatement.EndExpression { get { return _EndExpression; } }
	}

	/// <summary>The clauses of a case, in order.</summary>
	[Serializable]
	public class CaseClauseCollection : NodeList, ICaseClauseCollection
	{
		public CaseClauseCollection()
		{
		}
		public CaseClauseCollection(ICollection clauses)
			: base(clauses)
		{
		}
		ICaseClauseStatement ICaseClauseCollection.this[int index] { get { return this[index] as ICaseClauseStatement; } }
		int ICaseClauseCollection.IndexOf(ICaseClauseStatement clause) { return IndexOf(clause); }
	}

	/// <summary>The cases of a switch, in order.</summary>
	[Serializable]
	public class CaseStatementCollection : NodeList, ICaseStatementCollection
	{
		public CaseStatementCollection()
		{
		}
		ICaseStatement ICaseStatementCollection.this[int index] { get { return this[index] as ICaseStatement; } }
		int ICaseStatementCollection.IndexOf(ICaseStatement statement) { return IndexOf(statement); }
	}

	/// <summary>The clauses of a Visual Basic Case (Case 1, 3 To 5, Is &gt; 10): its parts.</summary>
	[Serializable]
	public class CaseClausesList : CodeElement, ICaseClausesList
	{
		CaseClauseCollection _Clauses = new CaseClauseCollection();

		public CaseClausesList()
		{
		}
		public CaseClausesList(ICollection clauses)
		{
			AddCaseClauses(clauses);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClausesList; } }

		/// <summary>The clauses. Clauses added to this list directly become parts when the list next changes through AddCaseClause.</summary>
		public CaseClauseCollection Clauses { get { return _Clauses; } }
		public void AddCaseClause(CaseClause clause)
		{
			if (clause == null)
				return;
			_Clauses.Add(clause);
			UpdateOwnedParts();
		}
		public void AddCaseClauses(ICollection clauses)
		{
			if (clauses == null)
				return;
			foreach (object clause in clauses)
				if (clause is CaseClause)
					_Clauses.Add(clause);
			UpdateOwnedParts();
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (LanguageElement clause in _Clauses)
				parts.Add(clause);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			int index = _Clauses.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				_Clauses.RemoveAt(index);
			else
				_Clauses[index] = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CaseClausesList list = source as CaseClausesList;
			_Clauses = new CaseClauseCollection();
			if (list != null)
				foreach (LanguageElement clause in list._Clauses)
					_Clauses.Add(GetClonedNode(list, clause));
		}

		ICaseClauseCollection ICaseClausesList.Clauses { get { return _Clauses; } }
	}

	/// <summary>
	/// The bounds written after a variable's name in Visual Basic (Dim a(10, 5)): the rank and
	/// the size of each dimension, as parts.
	/// </summary>
	[Serializable]
	public class ArrayNameModifier : CodeElement, IArrayNameModifier
	{
		int _Rank;
		ExpressionCollection _SizeInitializers;

		public ArrayNameModifier()
		{
			_SizeInitializers = CreateOwnedList<ExpressionCollection>();
		}
		public ArrayNameModifier(int rank, ExpressionCollection sizeInitializers)
			: this()
		{
			_Rank = rank;
			SizeInitializers = sizeInitializers;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayNameModifier; } }

		public int Rank
		{
			get { return _Rank; }
			set { _Rank = value; }
		}
		public ExpressionCollection SizeInitializers
		{
			get { return _SizeInitializers; }
			set { FillOwnedList(_SizeInitializers, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (Expression size in _SizeInitializers)
				parts.Add(size);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			int index = _SizeInitializers.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_SizeInitializers, index, newElement as Expression);
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _Rank == ((ArrayNameModifier)other)._Rank;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArrayNameModifier modifier = source as ArrayNameModifier;
			_SizeInitializers = CloneOwnedList(modifier, modifier == null ? null : modifier._SizeInitializers);
			if (modifier != null)
				_Rank = modifier._Rank;
		}

		IExpressionCollection IArrayNameModifier.SizeInitializers { get { return _SizeInitializers; } }
	}

	/// <summary>
	/// An expression standing alone as a statement (i++; await Work();) where no statement of
	/// its own kind (Assignment, MethodCall) stands for it: the expression is its part.
	/// </summary>
	[Serializable]
	public class ExpressionStatement : SingleExpressionStatement
	{
		public ExpressionStatement()
		{
		}
		public ExpressionStatement(Expression expression)
			: base(expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ExpressionStatement; } }
	}

	public partial class Statement
	{
		/// <summary>
		/// The statement a bare expression stands for: an assignment becomes an Assignment, a
		/// call a MethodCall, anything else an ExpressionStatement. Null for null.
		/// </summary>
		public static Statement FromExpression(Expression expression)
		{
			if (expression == null)
				return null;
			Statement result;
			AssignmentExpression assignment = expression as AssignmentExpression;
			MethodCallExpression call = expression as MethodCallExpression;
			if (assignment != null)
				result = new Assignment(assignment.LeftSide, assignment.AssignmentOperator, assignment.RightSide);
			else if (call != null)
				return MethodCall.FromMethodCallExpression(call);
			else
				result = new ExpressionStatement(expression);
			result.SetRange(expression.Range);
			return result;
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>The loop a Visual Basic Continue goes on with.</summary>
	public enum ContinueKind
	{
		Unknown,
		For,
		Do,
		While
	}

	/// <summary>For i = start To end [Step step] ... Next (Visual Basic).</summary>
	[Serializable]
	public class VBFor : For
	{
	}

	/// <summary>Continue For / Do / While (Visual Basic).</summary>
	[Serializable]
	public class VBContinue : Continue
	{
		ContinueKind _ContinueKind;

		public VBContinue()
		{
		}
		public VBContinue(ContinueKind continueKind)
		{
			_ContinueKind = continueKind;
		}

		public ContinueKind ContinueKind
		{
			get { return _ContinueKind; }
			set { _ContinueKind = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _ContinueKind == ((VBContinue)other)._ContinueKind;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			VBContinue statement = source as VBContinue;
			if (statement != null)
				_ContinueKind = statement._ContinueKind;
		}
	}
}
