/*
 * Registers the CodeRush menu searcher with the quick launch manager once the ZenmeRixLoaded event
 * fires. On finalization it unregisters the searcher and detaches the handler. When the manager is
 * null, neither step touches it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core.QuickLaunch {
	class QuickLaunchIntegrationService : Service {
		protected internal override string Name {
			get { return "QuickLaunchIntegration"; }
		}
		protected internal override void InitializeService(InitializeCause cause) {
			EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;
		}
		protected internal override void FinalizeService(FinalizeCause cause) {
			if(Manager.QuickLaunchManager != null)
				Manager.QuickLaunchManager.UnregisterCodeRushMenuSearcher();
			EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
		}
		void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			if(Manager.QuickLaunchManager != null)
				Manager.QuickLaunchManager.RegisterCodeRushMenuSearcher();
		}
	}
}
