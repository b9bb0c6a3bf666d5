/*
 * Holds two hint-level searchers that ask ParserServices.ContentService whether a named content
 * provider is available for an element, and report the element when it is. The first passes every
 * local declaration and assignment statement to that check. The second limits it to local variable
 * declarations that are not parameters. It places the hint on the name assigned in the assignment
 * that contains the first of the variable's references.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class CanBeInitializedConditionallySearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(
                typeof(ILocalDeclaration),
                typeof(IAssignmentStatement));
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            // There is no filtering beyond the type filter; whether the hint applies is left
            // entirely to the content provider check.
            return true;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return DevExpress.CodeRush.StructuralParser.ParserServices.ContentService.IsAvailable("Can initialize conditionally", resolveResult, element, false);
        }

        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.Hint; }
        }

        protected override string IssueMessage
        {
            get { return "Can initialize conditionally"; }
        }
    }

    public class CanCombineInitializationAndDeclarationSearcher : BaseEnumerableCodeIssueSearcher
    {
        protected override ElementTypeFilter GetElementTypeFilter()
        {
            return new ElementTypeFilter(typeof(IVariableDeclarationStatement));
        }

        protected override bool ElementIsAppropriate(IElement element)
        {
            IVariableDeclarationStatement variableDeclarationStatement = element as IVariableDeclarationStatement;
            if (variableDeclarationStatement == null)
                return false;

            if (!variableDeclarationStatement.IsLocal)
                return false;

            // Parameters are excluded even when they pass the local check above.
            if (variableDeclarationStatement is IParameterElement)
                return false;

            return true;
        }

        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element)
        {
            return DevExpress.CodeRush.StructuralParser.ParserServices.ContentService.IsAvailable("Can combine initialization with declaration", resolveResult, element, false);
        }

        /// <summary>
        /// Underlines the left side of the assignment; for int x; x = 5; the hint sits on x in x =
        /// 5. When no assignment is found, it falls back to the base range.
        /// </summary>
        protected override TextRange GetIssueRange(IElement element)
        {
            IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
            if (variable != null)
            {
                IAssignmentStatement assignment = GetAssignmentStatement(variable);
                if (assignment != null)
                    return assignment.LeftSide.FirstNameRange;
            }
            return base.GetIssueRange(element);
        }

        protected override CodeIssueType IssueType
        {
            get { return CodeIssueType.Hint; }
        }

        protected override string IssueMessage
        {
            get { return "Can combine initialization with declaration"; }
        }

        private IAssignmentStatement GetAssignmentStatement(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return null;

            // References are searched only within the variable's parent member when it has one,
            // and otherwise through the default search.
            IElementCollection refs = variable.ParentMember != null ? variable.FindAllReferences(variable.ParentMember) : variable.FindAllReferences();
            if (refs == null || refs.Count == 0)
                return null;

            // Only the first reference is examined; if it is not inside an assignment statement
            // the result is null.
            return refs[0].GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
        }
    }
}
