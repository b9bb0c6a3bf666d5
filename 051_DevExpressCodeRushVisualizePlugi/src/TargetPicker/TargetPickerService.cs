/*
 * Runs an interactive target-picker session in the active editor. Start stores the location
 * provider and applier, creates a TargetPicker for the active document with colors from the
 * options, and shows the current location. The move methods step the provider, redraw the arrow,
 * scroll it into view and raise LocationChanged. Accept applies the change for the current
 * location to the workspace solution, while Cancel only clears. During a session key presses are
 * eaten, and a mouse down or a switch to another view cancels it. The parameterless Start and Stop
 * attach and detach these editor handlers.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualizePlugins.TargetPicker.Options;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    [Export(typeof(ITargetPickerService))]
    [Export(typeof(IStartable))]
    public class TargetPickerService : ITargetPickerService, IStartable {
        /// <summary>
        /// View that was active when the session started. Activating any other view cancels the
        /// session.
        /// </summary>
        TextEditor.ITextView activeTextView;
        /// <summary>
        /// Location currently shown. A move that returns this same object is ignored.
        /// </summary>
        TargetPickerLocation activeLocation;
        TargetPicker activeTargetPicker;
        ITargetPickerLocationProvider locationProvider;
        ITargetPickerApplier applier;

        [Import] internal IActiveContextServices ActiveContext { get; set; }
        [Import] internal IWorkspaceServices Workspace { get; set; }
        [Import("Editor")] internal IMouseEvents EditorMouseEvents { get; set; }
        [Import] internal IVSKeyboardEvents KeyboardEvents { get; set; }
        [Import] internal TextEditor.ITextViewServices TextViewService { get; set; }
        [Import] internal ITargetPickerOptionsProvider OptionsProvider { get; set; }

        public event EventHandler Accepted;
        public event EventHandler Cancelled;
        public event EventHandler<TargetPickerLocation> LocationChanged;


        void ehTextViewActivated(object sender, TextEditor.Events.TextViewEventArgs e) {
            if(activeTextView != e.TextView)
                Cancel();
        }

        void ehEditorMouseDown(MouseEventArgs ea) {
            Cancel();
        }

        /// <summary>
        /// While a session is active, every key press is marked eaten.
        /// </summary>
        void ehKeyPressed(object sender, KeyPressedEventArgs e) {
            if(IsActive)
                e.EatKey();
        }

        /// <summary>
        /// Moves the caret to the position and straight back, leaving the caret where it was.
        /// Exceptions are only logged, so MakePositionVisible goes on to scroll.
        /// </summary>
        void MoveCaretBackAndForward(TextEditor.ITextView textView, int position) {
            try {
                var initialPos = textView.Caret.CaretPosition;
                textView.Caret.MoveTo(position);
                textView.Caret.MoveTo(initialPos);
            }
            catch(Exception e) { Log.SendException(e); }
        }

        void MakePositionVisible(int position) {
            var textView = ActiveContext.GetActiveTextView();
            if(textView == null)
                return;
            MoveCaretBackAndForward(textView, position);
            textView.MakeVisiblePosition(position);
            textView.ExpandCollapsedRegions(position);
        }

        /// <summary>
        /// Each guard ends the move silently: no picker, no function, a null location such as a
        /// failed step, or the location already shown. The arrow is moved before the text buffer
        /// check, so with no active buffer it still redraws but neither scrolls nor raises
        /// LocationChanged.
        /// </summary>
        void MoveActivePicker(Func<TargetPickerLocation> getLocationFunc) {
            if(activeTargetPicker == null)
                return;
            if(getLocationFunc == null)
                return;
            var location = getLocationFunc();
            if(location == null)
                return;
            if(location == activeLocation)
                return;
            activeLocation = location;
            activeTargetPicker.Move(location);
            if(ActiveContext.GetActiveTextBuffer() == null)
                return;
            var position = location.InsertionInfo.Position;
            MakePositionVisible(position);
            LocationChanged?.Invoke(this, location);
        }
        
        /// <summary>
        /// A session needs a provider, an applier, an active document and an active view. A picker
        /// that is already running is cancelled first, which raises Cancelled before the new arrow
        /// appears.
        /// </summary>
        public void Start(ITargetPickerLocationProvider locationProvider, ITargetPickerApplier applier) {
            this.locationProvider = locationProvider;
            this.applier = applier;
            if(locationProvider == null || applier == null)
                return;
            var activeDocument = ActiveContext.GetActiveTextDocument();
            if(activeDocument == null)
                return;
            activeTextView = ActiveContext.GetActiveTextView();
            if(activeTextView == null)
                return;
            if(activeTargetPicker != null)
                Cancel();
            // The options store colors as unsigned integers, which TargetPickerOptions.UIntToColor
            // turns into Color values.
            var lineColor = TargetPickerOptions.UIntToColor(OptionsProvider.Appearance.LineColorValue);
            var fillColor = TargetPickerOptions.UIntToColor(OptionsProvider.Appearance.FillColorValue);
            var appearance = new TargetPickerAppearance(lineColor, fillColor, OptionsProvider.Appearance.FillOpacity);
            activeTargetPicker = new TargetPicker(activeDocument, appearance);
            // The first arrow goes to the index the provider selected when it was built.
            MoveActivePicker(() => locationProvider.GetCurrentLocation());
        }

        public void MoveUp(int positions = 1) {
            // Up means an earlier entry in the provider's list. The provider clamps steps at
            // either end of the list.
            MoveActivePicker(() => locationProvider.GetPrevLocation(positions));
        }
        public void MoveDown(int positions = 1) {
            MoveActivePicker(() => locationProvider.GetNextLocation(positions));
        }
        public void MoveHome() {
            MoveActivePicker(() => locationProvider.GetFirstLocation());
        }
        public void MoveEnd() {
            MoveActivePicker(() => locationProvider.GetLastLocation());
        }
        /// <summary>
        /// The picker is cleared before the change is applied. As a result, a null result from the
        /// applier ends the session without raising either Accepted or Cancelled. The solution
        /// passed in is null when there is no active workspace.
        /// </summary>
        public void Accept() {
            if(activeTargetPicker == null)
                return;
            activeTargetPicker.Accept();
            activeTargetPicker = null;
            activeLocation = null;
            var location = locationProvider.GetCurrentLocation();
            var solution = Workspace.GetActiveWorkspace()?.CurrentSolution;
            var resultSolution = applier.ApplyChanges(location, solution);
            if(resultSolution == null)
                return;
            CodeActionHandler.Apply(resultSolution, "TargetPicker", true, CancellationToken.None);
            Accepted?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Does nothing when no session is running, so repeated calls raise Cancelled only once.
        /// </summary>
        public void Cancel() {
            if(!IsActive)
                return;
            activeTargetPicker.Cancel();
            activeTargetPicker = null;
            activeLocation = null;
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        public bool IsActive {
            get { return activeTargetPicker != null; }
        }

        /// <summary>
        /// IStartable hook that attaches the handlers. Stop detaches them in reverse order and then
        /// ends any running session.
        /// </summary>
        public void Start() {
            EditorMouseEvents.MouseDown += ehEditorMouseDown;
            KeyboardEvents.KeyPressed += ehKeyPressed;
            TextViewService.TextViewActivated += ehTextViewActivated;
        }
        public void Stop() {
            TextViewService.TextViewActivated -= ehTextViewActivated;
            KeyboardEvents.KeyPressed -= ehKeyPressed;
            EditorMouseEvents.MouseDown -= ehEditorMouseDown;
            Cancel();
        }

        public int Order {
            get { return 281; }
        }
    }
}
