using DevExpress.CodeRush.StructuralParser;

namespace Refactor_AnonymousTypes {
    // The helper's own lookup of the declaration the refactorings work on.
    public sealed partial class VariableHelper {
        /// <summary>The variable the element is, or the one it stands in (its type, name or initializer).</summary>
        public static Variable GetActiveVariable(LanguageElement element) {
            if (element == null)
                return null;
            return element as Variable ?? element.GetParentStatementOrVariable() as Variable;
        }
    }
}
