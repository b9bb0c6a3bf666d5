using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public interface ICaseClauseCollection : ICollection
	{
		ICaseClauseStatement this[int index] { get; }
		int IndexOf(ICaseClauseStatement clause);
	}

	public interface ICaseStatementCollection : ICollection
	{
		ICaseStatement this[int index] { get; }
		int IndexOf(ICaseStatement statement);
	}

	public interface IVariableDeclarationStatementCollection : ICollection
	{
		IVariableDeclarationStatement this[int index] { get; }
		int IndexOf(IVariableDeclarationStatement statement);
	}

	/// <summary>The clauses of a Case (Visual Basic: Case 1, 3 To 5, Is > 10).</summary>
	public interface ICaseClausesList : IElement
	{
		ICaseClauseCollection Clauses { get; }
	}

	/// <summary>The bounds written after a variable's name (Dim a(10, 5) As Integer).</summary>
	public interface IArrayNameModifier : IElement
	{
		IExpressionCollection SizeInitializers { get; }
	}

	/// <summary>ReDim a(10), b(5) (Visual Basic).</summary>
	public interface IReDimStatement : IStatement
	{
		IExpressionCollection Expressions { get; }
	}

	/// <summary>One array of a ReDim: the array, then its new bounds (the modifiers).</summary>
	public interface IReDimExpression : IExpression
	{
		IExpression Expression { get; }
		ICollection Modifiers { get; }
	}

	/// <summary>unsafe { body }.</summary>
	public interface IUnsafeStatement : IStatement
	{
	}

	/// <summary>fixed (pinned variables) { body }.</summary>
	public interface IFixedStatement : IStatement
	{
		IVariableDeclarationStatementCollection Initializers { get; }
	}

	/// <summary>A namespace import standing in a body (an xmlns declaration of a markup file).</summary>
	public interface IUsingDeclarationStatement : IStatement
	{
		INamespaceReference NamespaceReference { get; }
	}

	/// <summary>x as T; in Visual Basic TryCast(x, T), or If(x, y) when IsIfOperator.</summary>
	public interface IConditionalTypeCast : IBinaryOperatorExpression
	{
		bool IsIfOperator { get; }
	}
}
