/*
 * Button whose view info always reports the Normal state, so hovering or pressing never changes
 * how it is drawn. CreateViewInfo puts that view info in place of the default
 * SimpleButtonViewInfo.
 */
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace WelbeVik {
    public class SimpleImageButton : SimpleButton {
        class SimpleImageViewInfo : SimpleButtonViewInfo {
            public SimpleImageViewInfo(SimpleButton owner) : base(owner) { }

            protected override ObjectState CalcButtonState(EditorButtonObjectInfoArgs buttonInfo, ObjectState state) {
                return ObjectState.Normal;
            }
        }
        protected override BaseStyleControlViewInfo CreateViewInfo() {
            return new SimpleImageViewInfo(this);
        }
    }
}
