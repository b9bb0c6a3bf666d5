/*
 * Base component for plug-ins: the constructor points Images16x16 at the shared image collection,
 * and when initialization ends the virtual InitializePlugIn hook runs, while FinalizePlugIn is an
 * empty hook for subclasses.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.PlugInCore.Design;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.PlugInCore
{
    [ToolboxItem(false)]
    [Designer(typeof(PlugInDesigner), typeof(IRootDesigner))]
    public partial class StandardPlugIn : ZenmeRixEvents, IPlugIn
    {
        /// <summary>
        /// Hidden from designer serialization so the shared collection is not written into
        /// generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCollectionBase Images16x16;

        public StandardPlugIn()
        {
            Images16x16 = SharedImages.Images16x16;
        }

        public virtual void InitializePlugIn() { }

        public virtual void FinalizePlugIn() { }

        protected override void EndInit()
        {
            // Base initialization completes before plug-in setup code runs.
            base.EndInit();
            InitializePlugIn();
        }
    }
}
