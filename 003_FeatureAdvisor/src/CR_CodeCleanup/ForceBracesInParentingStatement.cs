/*
 * Shared action behind the brace-forcing cleanup rules. Each subclass chooses element kinds in
 * Supports, and Execute sets HasBlock on each chosen ParentingStatement.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup {
    internal abstract class ForceBracesInParentingStatement : CodeCleanupRuleBase {
        public override LanguageElement Execute(LanguageElement element) {
            // An element that is not a ParentingStatement is handed back unchanged.
            ParentingStatement statement = element as ParentingStatement;
            if (statement == null)
                return element;
            // The statement is changed in place, and the caller gets back the same element.
            statement.HasBlock = true;
            return element;
        }
        public override SourceTreeEnumerationMode EnumerationMode {
            // Elements are visited one statement at a time, which fits the statement kinds the
            // subclasses test for.
            get { return SourceTreeEnumerationMode.Statement; }
        }
    }
}
