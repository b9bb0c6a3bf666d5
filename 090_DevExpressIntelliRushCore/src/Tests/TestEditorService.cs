/*
 * Replaces the editor's CurrentText with a plain field, so tests set the text directly; it reads
 * null until first set.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.IntelliRush.Core.Tests {
    class TestEditorService : EditorService {
        string currentText;
        internal TestEditorService(IIntelliRushSessionContext context)
            : base(context) {
        }
        public override string CurrentText {
            get { return currentText; }
            set { currentText = value; }
        }
    }
}
