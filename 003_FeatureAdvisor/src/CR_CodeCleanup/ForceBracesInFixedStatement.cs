/*
 * Limits the shared brace-forcing rule to fixed statements; Supports picks the elements, and the
 * inherited Execute sets their block flag.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace CR_CodeCleanup {
    internal class ForceBracesInFixedStatement : ForceBracesInParentingStatement {
        public override bool Supports(LanguageElement element) {
            // The null test short-circuits, so ElementType is read only on a real element.
            return element != null && element.ElementType == LanguageElementType.Fixed;
        }
        public override string Name {
            get { return "Force braces in \"fixed\" statement"; }
        }
    }
}
