/*
 * Exposes the code view's inherited vertical and horizontal scroll bar fields through public
 * read-only properties.
 */
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SpellChecker {
    public class SpellCheckerCodeView : CodeView {
        public VScrollBar VBar {
            get { return vScrollBar; }
        }

        public HScrollBar HBar {
            get { return hScrollBar; }
        }
    }
}
