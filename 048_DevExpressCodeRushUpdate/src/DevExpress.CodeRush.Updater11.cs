/*
 * Implements IUpdater by forwarding both lifecycle calls to UpdaterHelper, pairing
 * AddHandlerToOpenWindow on initialization with RemoveHandlerToOpenWindow on finalization.
 */
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionsExplorer;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.Update {
    public class Updater11 : IUpdater {
        /// <summary>
        /// Counterpart of InitializeUpdater, calling the matching UpdaterHelper removal method.
        /// </summary>
        public void FinalizeUpdater() {
            UpdaterHelper.RemoveHandlerToOpenWindow();
        }

        public void InitializeUpdater() {
            UpdaterHelper.AddHandlerToOpenWindow();
        }
    }
}
