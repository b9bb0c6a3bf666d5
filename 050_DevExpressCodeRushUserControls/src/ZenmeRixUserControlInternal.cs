/*
 * Base user control, hidden from editor member lists, that exposes the shared 16x16 image
 * collection through a public field. The constructor assigns it from SharedImages, and it is
 * excluded from designer serialization.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;

namespace DevExpress.CodeRush.UserControls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ZenmeRixUserControlInternal : XtraUserControl
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCollectionBase Images16x16;

        public ZenmeRixUserControlInternal()
            : base()
        {
            Images16x16 = SharedImages.Images16x16;
        }
    }
}
