/*
 * Warns on each method in an MVC project for which SourceModelUtils.ViewForMvcActionIsMissing
 * returns true. The warning goes on the method's first name range.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class CanDeclareMvcViewSearcher : BaseCodeIssueSearcher
    {
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElement scope = ea.Scope;
            if (scope == null)
                return;
            var project = scope.Project as ProjectElement;
            // A scope with no project, or one whose project is not an MVC project, yields no
            // warnings.
            if (project == null || !project.IsMvcProject)
                return;

            foreach (IElement element in ea.GetEnumerable(scope, new ElementTypeFilter(LanguageElementType.Method)))
            {
                // Elements from the filter that do not cast to IMethodElement are skipped.
                var method = element as IMethodElement;
                if (method == null)
                    continue;
                if (SourceModelUtils.ViewForMvcActionIsMissing(method) && !ea.IsSuppressed(element))
                    ea.AddWarning(method.FirstNameRange, "Can declare MVC View");
            }
        }
    }
}
