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
}
