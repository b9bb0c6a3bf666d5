/*
 * Offers a hint on each method and property for which ParserServices.ContentService.IsAvailable
 * reports "Member can be static" as available. GetIssueElements walks the scope for those members
 * and passes the resolved scope to the availability check. CheckCodeIssues then adds a hint at the
 * name of each member that is not suppressed. The hint says shared for Basic and static otherwise.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public class MemberCanBeStaticSearcher : BaseCodeIssueSearcher
    {
        private bool IsAsaxFile(IElement scope)
        {
            // Any scope whose name contains .asax, such as Global.asax.cs, yields no hints.
            if (scope.Name.Contains(".asax"))
            {
                return true;
            }
            return false;
        }

        IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope)
        {
            var result = new IElementCollection();
            if (scope == null || IsAsaxFile(scope))
                return result;

            // Only methods and properties are enumerated, so other member kinds are never hinted.
            LanguageElementType[] types = { LanguageElementType.Method, LanguageElementType.Property };
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types)))
            {
                var member = element as IMemberElement;
                if (member == null)
                    continue;
                if (ParserServices.ContentService.IsAvailable("Member can be static", resolveResult, member, false))
                    result.Add(member);
            }
            return result;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            foreach (IElement element in GetIssueElements(ea.ResolveScope(), ea.Scope))
            {
                // The language is read from the scope rather than the element, so every hint in
                // one pass gets the same wording.
                string message = ParserServices.LanguageService.GetLanguageID(ea.Scope) == "Basic" ? "Member can be shared" : "Member can be static";
                if (!ea.IsSuppressed(element))
                    ea.AddHint(element.FirstNameRange, message);
            }
        }
    }
}
