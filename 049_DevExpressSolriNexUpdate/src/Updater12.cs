/*
 * Adds a handler for opening windows through UpdaterHelper on initialization, and removes it again
 * on finalization.
 */
namespace DevExpress.CodeRush.Update {
    public class Updater12 : IUpdater {
        #region IUpdater Members
        public void FinalizeUpdater() {
            UpdaterHelper.RemoveHandlerToOpenWindow();
        }
        public void InitializeUpdater() {
            UpdaterHelper.AddHandlerToOpenWindow();
        }
        #endregion
    }
}
