/*
 * Limits the shared brace-forcing rule to using and lock statements; Supports picks the elements,
 * and the inherited Execute sets their block flag.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace CR_CodeCleanup {
    internal class ForceBracesInUsingLockStatements : ForceBracesInParentingStatement {
        public override bool Supports(LanguageElement element) {
            // A null element is rejected before ElementType is read.
            if (element == null)
                return false;
            // Either Lock or Using passes, and every other type returns false.
            return element.ElementType == LanguageElementType.Lock || element.ElementType == LanguageElementType.Using;
        }
        public override string Name {
            get { return "Force braces in \"using\", \"lock\" statements"; }
        }
    }
}
