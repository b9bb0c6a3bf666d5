/*
 * Limits the shared brace-forcing rule to do and while statements; Supports picks the elements,
 * and the inherited Execute makes the change.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup {
    internal class ForceBracesInDoWhileStatements : ForceBracesInParentingStatement {
        public override bool Supports(LanguageElement element) {
            // A null element is rejected before ElementType is read.
            if (element == null)
                return false;
            // Either of the two types passes, and every other type returns false.
            return element.ElementType == LanguageElementType.Do || element.ElementType == LanguageElementType.While;
        }
        public override string Name {
            get { return "Force braces in \"do\", \"while\" statements"; }
        }
    }
}
