using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_ExtractInterface
{
    /// <summary>
    /// Provides a helper class with functionality common to both methods and properties.
    /// </summary>
    public sealed class MemberHelper
    {
        /// <summary>
        /// Both members only forward to CodeRush.Refactoring, so their behavior is whatever that
        /// service does for the member and its clone.
        /// </summary>
        public static bool ProcessInnerTypes(Member member, Member clone)
        {
            return CodeRush.Refactoring.ProcessInnerTypes(member, clone);
        }

        public static void ResolveShortTypesToFullTypesIfNeeded(LanguageElement targetType, LanguageElement source, LanguageElement sourceClone)
        {
            CodeRush.Refactoring.ResolveShortTypesToFullTypesIfNeeded(targetType, source, sourceClone);
        }
    }
}
