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
	}

	public interface IForEachStatement : IStatement
	{
		/// <summary>The collection that is walked.</summary>
		IExpression Expression { get; }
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
	}

	public interface ICaseStatement : IStatement
	{
		/// <summary>The value of the case label; null for default.</summary>
		IExpression Expression { get; }
		bool IsDefault { get; }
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
	}

	/// <summary>A local declared in a method body (int i = 0;).</summary>
	public interface IVariableDeclarationStatement : IStatement, IBaseVariable
	{
		/// <summary>The initial value, or null.</summary>
		IExpression Expression { get; }
		bool IsConst { get; }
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
