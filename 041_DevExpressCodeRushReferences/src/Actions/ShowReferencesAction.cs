/*
 * Registered action that shows the references window and, when it can, starts a search for all
 * references. Only the window engine is required for the action to count as handled.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;

namespace DevExpress.CodeRush.References.Actions {
    [ExportAction]
    public class ShowReferencesAction : ActionBase {
        public const string ActionNameText = "ShowReferences";
        public const string ActionDescriptionText = "Displays CodeRush References window";

        [Import]
        public IReferencesWindowEngine ReferencesWindowEngine { get; set; }

        [Import]
        public IDocumentManager ReferencesWindowManager { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            // Without the engine, the action is explicitly marked unhandled and nothing is shown.
            if (ReferencesWindowEngine == null) {
                info.Handled = false;
                return;
            }
            ReferencesWindowEngine.ShowReferencesWindow();
            // A missing manager or window instance skips the search but still reaches the Handled
            // = true assignment below.
            if (ReferencesWindowManager != null) {
                IReferencesToolWindow window = ReferencesWindowManager.ReferencesWindowInstance;
                if(window != null)
                    window.SearchAllReferences();
            }
            info.Handled = true;
        }

        public override string ActionName { get { return ActionNameText; } }
        public override string Description { get { return ActionDescriptionText; } }

        public override bool Register { get { return true; } }
        public override bool RegisterInHost { get { return true; } }
    }
}
