/*
 * Limits the shared brace-forcing rule to if and else elements; Supports picks the elements, and
 * the inherited Execute makes the change.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup {
    internal class ForceBracesInIfElseStatements : ForceBracesInParentingStatement {
        public override bool Supports(LanguageElement element) {
            // A null element is rejected before ElementType is read.
            if (element == null)
                return false;
            // If and Else are separate element types, and each one is accepted on its own.
            return element.ElementType == LanguageElementType.If || element.ElementType == LanguageElementType.Else;
        }
        public override string Name {
            get { return "Force braces in \"if..else\" statement"; }
        }
    }
}
