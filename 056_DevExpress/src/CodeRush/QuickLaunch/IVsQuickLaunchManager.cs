/*
 * Initialize takes the DTE, and a pair of calls registers and unregisters a menu searcher.
 */
using DevExpress.CodeRush.Common;
using EnvDTE;

namespace DevExpress.CodeRush.QuickLaunch {
	public interface IVsQuickLaunchManager {
		void RegisterCodeRushMenuSearcher();
		void UnregisterCodeRushMenuSearcher();
		void Initialize(DTE dte);
	}
}
