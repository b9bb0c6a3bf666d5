/*
 * Base form that hands derived forms the shared 16x16 image collection. The field is hidden from
 * designer serialization, so generated code does not assign it.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.CodeRush.PlugInCore
{
    public class ZenmeRixForm : XtraForm
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCollectionBase Images16x16;

        public ZenmeRixForm()
        {
            Images16x16 = SharedImages.Images16x16;
        }
    }

}
