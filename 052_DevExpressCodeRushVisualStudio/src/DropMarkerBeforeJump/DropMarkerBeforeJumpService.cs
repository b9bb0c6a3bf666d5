/*
 * Records a transient marker at the caret just before Visual Studio runs Go To Definition or Go To
 * Reference, so that the position before the jump is kept. Start subscribes ehCommandExecuting to
 * the command-executing event and Stop removes it. The handler builds the marker through
 * CreateMarkerForActiveDocument and hands it to the marker services. Other callers can use the
 * same method through IDropMarkerBeforeJumpService. It returns null when the option is off or
 * there is no active document or view.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Markers.Options;

namespace DevExpress.CodeRush.VisualStudio.DropMarkerBeforeJump {
    [Export(typeof(IStartable)), Export(typeof(IDropMarkerBeforeJumpService))]
    public class DropMarkerBeforeJumpService : IStartable, IDropMarkerBeforeJumpService {
        [Import]
        internal IMarkerServices MarkerServices { get; set; }

        [Import]
        internal IVSEvents VSEvents { get; set; }

        [Import]
        internal ICompletionServices CompletionServices { get; set; }

        [Import]
        internal IActiveContextServices ActiveContextServices { get; set; }

        [Import]
        internal IMarkersOptionsProvider OptionsProvider { get; set; }

        IMarker CreateMarker(string filePath, Microsoft.CodeAnalysis.Text.LinePosition linePosition) {
            return new TransientMarker(filePath, linePosition, false);
        }

        /// <summary>
        /// The option is checked first, so when it is off the active document and view are never
        /// queried.
        /// </summary>
        public IMarker CreateMarkerForActiveDocument(bool tabInserting = false) {
            if(!OptionsProvider.DropMarkerBeforeJump)
                return null;
            DevExpress.CodeRush.TextEditor.ITextDocument document = ActiveContextServices.GetActiveTextDocument();
            DevExpress.CodeRush.TextEditor.ITextView textView = ActiveContextServices.GetActiveTextView();
            if(document == null || textView == null)
                return null;
            // When tabInserting is set, the marker goes one character left of the caret and is
            // clamped at column 0. For example, a caret at character 5 gives 4, and a caret at 0
            // stays at 0.
            if(tabInserting)
                return CreateMarker(document.FilePath, new Microsoft.CodeAnalysis.Text.LinePosition(textView.Caret.LinePosition.Line, textView.Caret.LinePosition.Character > 0 ? textView.Caret.LinePosition.Character - 1 : 0));
            return CreateMarker(document.FilePath, textView.Caret.LinePosition);
        }
        void ehCommandExecuting(object sender, CommandExecutingEventArgs ea) {
            IMarker marker = null;
            // A null argument gives a null name, which matches neither command, so no marker is
            // dropped.
            string name = ea?.CommandName;
            if(name == "Edit.GoToDefinition" || name == "Edit.GoToReference")
                marker = CreateMarkerForActiveDocument();
            if(marker != null)
                MarkerServices.Drop(marker);
        }
        public void Start() {
            VSEvents.CommandExecuting += ehCommandExecuting;
        }
        /// <summary>
        /// Stop detaches the same handler Start attached and has effect only after Start.
        /// </summary>
        public void Stop() { VSEvents.CommandExecuting -= ehCommandExecuting; }

        public int Order => 333;
    }
}
