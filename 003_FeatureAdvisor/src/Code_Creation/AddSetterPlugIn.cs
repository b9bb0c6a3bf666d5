/*
 * Code provider that adds a setter accessor. Its events, wired in the designer partial, route to
 * AddGetterSetterHelper, which receives Accessor.Setter for both the availability check and the
 * edit. The class keeps no state of its own.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Code_Creation
{
    public partial class AddSetterPlugIn : StandardPlugIn
    {
        public AddSetterPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void cpAddSetter_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            // The helper decides availability from the event arguments alone, so this provider and
            // its getter counterpart can share one set of rules.
            ea.Available = AddGetterSetterHelper.IsAvailable(ea, Accessor.Setter);
        }
        private void cpAddSetter_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            AddGetterSetterHelper.Apply(ea, Accessor.Setter);
        }
    }
}
