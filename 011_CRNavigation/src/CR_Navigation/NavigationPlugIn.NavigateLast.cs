/*
 * Event handlers of the navigation plug-in. The instantiation navigation builds a
 * JumpToIsntantiationsNavHelper from the start element under the active code, both to check
 * availability and to run it. The navigate-last action is offered only while CodeRush remembers a
 * last executed provider, and it runs that provider again. The smart tag handler offers every
 * registered navigation provider.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using CR_Navigation.NavExt;

namespace CR_Navigation
{
	public partial class NavigationPlugIn : StandardPlugIn
	{
		#region OnCheckAvailability
		private void npInstantiations_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			var element = GetStartElement(null, ea.CodeActive);
			CheckAvailability(new JumpToIsntantiationsNavHelper(element), ea);
		}
		#endregion
		#region Execute
		private void npInstantiations_Apply(object sender, ApplyContentEventArgs ea)
		{
			var element = GetStartElement(null, ea.CodeActive);
			DoNavigation(new JumpToIsntantiationsNavHelper(element));
		}
		#endregion

		#region OnCheckAvailability
		private void actNavigateLast_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = CodeRush.Navigation.LastExecutedProvider != null;
		}
		#endregion

		#region Execute
		private void actNavigateLast_Execute(ExecuteEventArgs ea)
		{
            var lastProvider = CodeRush.Navigation.LastExecutedProvider;
			// The provider is read and checked again here, independently of the availability
			// check.
			if (lastProvider != null)
                lastProvider.Execute();
		}
		#endregion

		private void stpNavigations_GetSmartTagContentProviders(object sender, GetSmartTagContentProvidersEventArgs ea) {
            var providers = CodeRush.Navigation.Providers;
		    // A null or empty provider list adds nothing to the smart tag.
		    if (providers != null && providers.Length > 0)
            {
		        ea.Add(providers);
		    }
		}
	}
}
