/*
 * Registered action that opens the references tool window and searches for all references. It is
 * enabled when the editor has an active syntax node or the active file is XAML. The window is
 * shown through the engine before the document manager is asked for its instance.
 */
using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.References.Actions {
    [ExportAction]
    public class FindAllReferencesAction : ActionBase {
        public const string ActionNameText = "FindAllReferences";

        [Import]
        public IActiveContextServices ActiveContext { get; set; }
        [Import]
        internal IReferencesWindowEngine ReferencesWindowEngine { get; set; }

        [Import]
        internal IDocumentManager ReferenceWindowManager { get; set; }

        protected override void ExecuteAction(ActionExecuteInfo info) {
            // If either imported service is missing, the action returns without setting
            // info.Handled.
            if (ReferencesWindowEngine == null || ReferenceWindowManager == null)
                return;
            ReferencesWindowEngine.ShowReferencesWindow();
            // The instance is read only after ShowReferencesWindow. A null instance ends the
            // action and leaves it unhandled.
            IReferencesToolWindow window = ReferenceWindowManager.ReferencesWindowInstance;
            if (window == null)
                return;
            window.SearchAllReferences();
            info.Handled = true;
        }

        protected override void QueryStatus(ActionQueryStatusInfo info) {
            info.Flags = ActionQueryStatusFlags.Supported;
            if (GetAvailability(string.Empty))
                info.Flags |= ActionQueryStatusFlags.Enabled;
        }
        public override bool GetAvailability(string parameters) {
            // A default token can't be cancelled, so the wait blocks until the active-node lookup
            // completes.
            CancellationToken token = default(CancellationToken);
            if (ActiveContext.GetActiveNode(token).WaitForResult(token) != null)
                return true;
            // Without an active node, availability depends only on whether the active document's
            // file maps to the XAML language.
            return KnownLanguageNames.GetLanguageFromFileNameOrExtension(ActiveContext.GetActiveTextDocument()?.FilePath) == "XAML";
        }
        public override string ActionName { get { return ActionNameText; } }
        public override bool Register { get { return true; } }
        public override bool RegisterInHost { get { return true; } }
        public override bool SyncHostShortcut { get { return true; } }
    }
}
