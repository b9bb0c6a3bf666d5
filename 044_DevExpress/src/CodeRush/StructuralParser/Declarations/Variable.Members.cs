using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Variable : IVariableDeclarationStatement
	{
		// A variable of the full model is a declaration statement too (callers ask "is IVariableDeclarationStatement
		// and not IFieldElement" for a local, and take a local's declaration as the parent of type Variable): its
		// members are the variable's own. A declaration has no body.
		IExpression IVariableDeclarationStatement.Expression { get { return InitializerExpression; } }
		IExpression IVariableDeclarationStatement.NameQualifier { get { return NameQualifier; } }
		bool IVariableDeclarationStatement.HasIterationExpression { get { return IterationExpression != null; } }
		IExpression IVariableDeclarationStatement.IterationExpression { get { return IterationExpression; } }
		IEnumerable<IElement> IStatement.GetBlockChildren() { yield break; }

		/// <summary>
		/// Whether the variable follows another in one declaration list (b in "private int a, b;"): it takes
		/// the first variable's type and modifiers and has none written of its own.
		/// </summary>
		public bool InheritsModifiers
		{
			get { return PreviousVariable != null; }
		}
	}
}
