/*
 * Base user control that hands derived controls the shared 16x16 image collection. The field is
 * hidden from designer serialization, so generated code does not assign it.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.CodeRush.PlugInCore
{
    public class ZenmeRixUserControl : XtraUserControl
    {
        public ZenmeRixUserControl()
        {
            Images16x16 = SharedImages.Images16x16;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCollectionBase Images16x16;
        
    }
}
