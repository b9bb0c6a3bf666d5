/*
 * Offers an "Add Getter" code provider. Both its availability check and its apply step pass the
 * event arguments to AddGetterSetterHelper with Accessor.Getter, so that helper decides when and
 * how the getter is added.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Code_Creation
{
	public partial class AddGetterPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region AddGetter
		private void cpAddGetter_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
		{
			// Sets whether the provider appears at all; the helper inspects the event arguments
			// for a getter.
			ea.Available = AddGetterSetterHelper.IsAvailable(ea, Accessor.Getter);
		}

		private void cpAddGetter_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
		{
			AddGetterSetterHelper.Apply(ea, Accessor.Getter);
		}
		#endregion
	}
}
