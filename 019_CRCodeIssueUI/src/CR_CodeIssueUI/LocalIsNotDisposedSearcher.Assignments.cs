using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public partial class LocalIsNotDisposedSearcher
    {
        /// <summary>
        /// The local's value is handed to another variable: the reference is the right side of an assignment, or the
        /// initializer of another variable's declaration.
        /// </summary>
        private bool IsAssignedToAnyVariable(IElement reference)
        {
            if (reference == null)
                return false;
            IAssignmentStatement statement = reference.Parent as IAssignmentStatement;
            if (statement != null)
                return statement.Expression == reference;
            IAssignmentExpression expression = reference.Parent as IAssignmentExpression;
            if (expression != null)
                return expression.RightSide == reference;
            IVariableDeclarationStatement declaration = reference.Parent as IVariableDeclarationStatement;
            return declaration != null && declaration.Expression == reference;
        }
    }
}
