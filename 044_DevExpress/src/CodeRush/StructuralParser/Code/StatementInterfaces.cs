namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement with a body of its own (if, else, catch, loops).</summary>
	public interface IConditionalStatement : IStatement
	{
	}

	public interface IBlockStatement : IStatement
	{
	}

	public interface IIfStatement : IConditionalStatement
	{
		IExpression Condition { get; }
		/// <summary>The else (or else-if) that completes this if, or null.</summary>
		IStatement ElseStatement { get; }
		bool HasElseStatement { get; }
	}

	public interface IElseIfStatement : IIfStatement
	{
	}

	public interface IElseStatement : IConditionalStatement
	{
	}

	public interface IForStatement : IConditionalStatement
	{
		IElementCollection Initializers { get; }
		IExpression Condition { get; }
		IExpressionCollection Incrementors { get; }
		/// <summary>Visual Basic: the end value (For i = 1 To 10), or null.</summary>
		IExpression ToExpression { get; }
		/// <summary>Visual Basic: the step (Step 2), or null.</summary>
		IExpression StepExpression { get; }
		/// <summary>Visual Basic: the counter declared by the loop itself (For i As Integer = ...), or null.</summary>
		IElement ImplicitVariable { get; }
		/// <summary>Visual Basic: the variables named after Next.</summary>
		IExpressionCollection NextExpressions { get; }
	}

	public interface IForEachStatement : IStatement
	{
		/// <summary>The collection that is walked.</summary>
		IExpression Expression { get; }
		/// <summary>The variable that takes each item.</summary>
		IElement LoopVariable { get; }
		/// <summary>The variable named after Next in Visual Basic, or null.</summary>
		IExpression NextExpression { get; }
	}

	public interface IWhileStatement : IStatement
	{
		IExpression Condition { get; }
	}

	public interface IDoStatement : IStatement
	{
		IExpression Condition { get; }
	}

	public interface ISwitchStatement : IStatement
	{
		IExpression Expression { get; }
		ICaseStatementCollection CaseStatements { get; }
	}

	public interface ICaseStatement : IStatement
	{
		/// <summary>The value of the case label; null for default.</summary>
		IExpression Expression { get; }
		bool IsDefault { get; }
		/// <summary>Visual Basic: the clauses of the case (Case 1, 3 To 5), or null.</summary>
		ICaseClausesList CaseClauses { get; }
	}

	public interface ITryStatement : IStatement
	{
	}

	public interface ICatchStatement : IConditionalStatement
	{
		/// <summary>The variable that receives the exception, or null.</summary>
		IElement ExceptionVariable { get; }
		/// <summary>The filter (catch ... when condition), or null.</summary>
		IElement Condition { get; }
	}

	public interface IFinallyStatement : IStatement
	{
	}

	public interface ILockStatement : IStatement
	{
		IExpression Expression { get; }
	}

	public interface IUsingStatement : IStatement
	{
		IElementCollection Initializers { get; }
	}

	/// <summary>A statement that leaves the normal flow (return, break, continue, goto, throw).</summary>
	public interface IFlowBreakStatement : IStatement
	{
	}

	public interface IReturnStatement : IFlowBreakStatement
	{
		IExpression Expression { get; }
	}

	public interface IBreakStatement : IFlowBreakStatement
	{
	}

	public interface IContinueStatement : IFlowBreakStatement
	{
	}

	public interface IGotoStatement : IFlowBreakStatement
	{
		string Label { get; }
	}

	public interface IThrowStatement : IStatement
	{
		IExpression Expression { get; }
	}

	public interface IAssignmentStatement : IStatement
	{
		IExpression LeftSide { get; }
		IExpression Expression { get; }
		AssignmentOperatorType AssignmentOperator { get; }
	}

	public interface IMethodCallStatement : IStatement, IWithArguments, IWithSource
	{
		IExpressionCollection Arguments { get; }
		/// <summary>The type arguments of the called method, taken from what is called.</summary>
		ITypeReferenceExpressionCollection TypeArguments { get; }
	}

	/// <summary>A local declared in a method body (int i = 0;).</summary>
	public interface IVariableDeclarationStatement : IStatement, IBaseVariable, IHasArrayNameModifier, ILocalDeclaration
	{
		/// <summary>The initial value, or null.</summary>
		IExpression Expression { get; }
		bool IsConst { get; }
		/// <summary>Declared without a type (var x = ...; Dim x = ...).</summary>
		bool IsImplicit { get; }
		/// <summary>The variable that holds a Visual Basic function's result (its name assigned in the body).</summary>
		bool IsReturnedValue { get; }
		/// <summary>The qualifier written into the name, or null.</summary>
		IExpression NameQualifier { get; }
		/// <summary>Initialized by an object creation (Dim x As New T()).</summary>
		bool IsObjectCreationInit { get; }
		bool IsFixedSizeBuffer { get; }
		/// <summary>True for a C++ bit field (int flags : 3).</summary>
		bool IsBitField { get; }
		bool IsVolatile { get; }
		bool HasIterationExpression { get; }
		/// <summary>The collection a query range variable walks (from x in items), or null.</summary>
		IExpression IterationExpression { get; }
	}

	public interface ILabelStatement : IStatement
	{
	}

	public interface IYieldStatement : IFlowBreakStatement
	{
	}

	public interface IYieldReturnStatement : IYieldStatement
	{
		IExpression Expression { get; }
	}

	public interface IYieldBreakStatement : IYieldStatement
	{
	}

	/// <summary>Call Foo() (Visual Basic).</summary>
	public interface ICallStatement : IStatement
	{
		IExpression CalledExpression { get; }
	}

	public interface ICheckedStatement : IStatement
	{
	}

	public interface IUncheckedStatement : IStatement
	{
	}

	/// <summary>With expression ... End With (Visual Basic).</summary>
	public interface IWithStatement : IStatement
	{
		IExpression Expression { get; }
	}

	/// <summary>AddHandler / RemoveHandler event, handler (Visual Basic).</summary>
	public interface IHandlerStatement : IStatement
	{
		IExpression Expression { get; }
		IExpression AddressExpression { get; }
	}

	public interface IAddHandlerStatement : IHandlerStatement
	{
	}

	public interface IRemoveHandlerStatement : IHandlerStatement
	{
	}

	/// <summary>
	/// A statement that stands for nothing in the code, only groups others (several declarations
	/// made by one line); walks take its children in its place.
	/// </summary>
	public interface IFakeStatement : IStatement
	{
	}

	/// <summary>Exit Sub, Exit For, ... (Visual Basic).</summary>
	public interface IExitStatement : IFlowBreakStatement
	{
	}

	/// <summary>Stop (Visual Basic).</summary>
	public interface IStopStatement : IFlowBreakStatement
	{
	}

	/// <summary>End (Visual Basic), which ends the program.</summary>
	public interface IAbortStatement : IFlowBreakStatement
	{
	}

	/// <summary>One clause of a Visual Basic Case: a value, or a range (From To).</summary>
	public interface ICaseClauseStatement : IStatement
	{
		IExpression StartExpression { get; }
		IExpression EndExpression { get; }
	}
}
