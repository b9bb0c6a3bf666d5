using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A variable of the full model is a declaration statement too (callers ask "is IVariableDeclarationStatement
	/// and not IFieldElement" for a local, and take a local's declaration as the parent of type Variable): its
	/// members are the variable's own. A declaration has no body.
	/// </summary>
	public partial class Variable : IVariableDeclarationStatement
	{
		IExpression IVariableDeclarationStatement.Expression { get { return InitializerExpression; } }
		IExpression IVariableDeclarationStatement.NameQualifier { get { return NameQualifier; } }
		bool IVariableDeclarationStatement.HasIterationExpression { get { return IterationExpression != null; } }
		IExpression IVariableDeclarationStatement.IterationExpression { get { return IterationExpression; } }
		IEnumerable<IElement> IStatement.GetBlockChildren() { yield break; }
	}
}
