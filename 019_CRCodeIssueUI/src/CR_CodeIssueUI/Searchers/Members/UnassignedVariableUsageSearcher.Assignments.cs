using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    // The searcher's other part: which reads it analyses, and which references write the name.
    public partial class UnassignedVariableUsageSearcher {
        /// <summary>
        /// A reference that is the left side of an assignment statement or expression writes the name.
        /// </summary>
        private bool InAssignment(IElement element) {
            if(element == null)
                return false;
            IAssignmentStatement statement = element.Parent as IAssignmentStatement;
            if(statement != null)
                return statement.LeftSide == element;
            IAssignmentExpression expression = element.Parent as IAssignmentExpression;
            return expression != null && expression.LeftSide == element;
        }
        /// <summary>
        /// A read is analysed only when the script model finds its name declared as a local variable of a scope
        /// (a function, or a page's script block), declared with no value; a declaration with a value, a
        /// parameter, a function, or a name of a script file's global scope (which other files may assign) is not.
        /// </summary>
        private bool NeedAnalyzeAssignments(IElementReferenceExpression reference, out IElement declaration, out IElement declarationScope) {
            declaration = ScriptScopeModel.Instance.GetNearestLocalDeclaration(reference, out declarationScope);
            IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
            if(variable == null || !variable.IsLocal || declarationScope == null)
                return false;
            return !InAssignedDeclaration(variable);
        }
    }
}
