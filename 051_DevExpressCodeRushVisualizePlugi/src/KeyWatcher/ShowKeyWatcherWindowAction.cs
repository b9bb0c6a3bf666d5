/*
 * Exposes an exported action that opens the key watcher window through an imported
 * KeyWatcherServices instance and reports through info.Handled whether it did so. The name and
 * description constants back the ActionName and Description overrides, and the three registration
 * flags all return true.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.Xpf.Core;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VisualizePlugins.KeyWatcher
{
    [ExportAction]
    public class ShowKeyWatcherWindowAction : ActionBase
    {
        /// <summary>
        /// ActionName returns this constant, so changing it changes the name the action is known
        /// by.
        /// </summary>
        public const string ActionNameText = "ShowKeyWatcherWindowAction";
        public const string ActionDescriptionText = "Displays CodeRush Key Watcher window";

        [Import]
        public KeyWatcherServices KeyWatcherServices { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            // If the import was not satisfied, the action reports itself unhandled instead of
            // throwing.
            if(KeyWatcherServices == null)
            {
                info.Handled = false;
                return;
            }

            KeyWatcherServices.ShowWindow();
            info.Handled = true;
        }

        public override string ActionName
        {
            get { return ActionNameText; }
        }

        public override string Description
        {
            get { return ActionDescriptionText; }
        }

        public override bool Register
        {
            get { return true; }
        }

        public override bool RegisterInHost
        {
            get { return true; }
        }

        public override bool SyncHostShortcut
        {
            get { return true; }
        }
    }
}
