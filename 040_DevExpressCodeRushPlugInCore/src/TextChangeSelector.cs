/*
 * Runs a step-through session over a sequence of text replacements in the code editor, showing a
 * TextChangeSelectorUI and turning its user actions into events for the host. Start checks or
 * activates the target view, creates a fresh UI, wires its events and shows the first change. Each
 * Accept, FocusNext or FocusPrevious then goes through MoveSelector: a moved event lets the host
 * fill a TextChangeArgs with the next document, range and text, the 1-based replacement number is
 * stepped, and the UI is redrawn there. Stop, Cancel and AcceptAll deactivate the selector, hide
 * the UI and clear the per-session fields, while Suspend and Resume toggle InSuspendState, during
 * which actions are ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.PlugInCore
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    public class TextChangeSelector : SelectorBase
    {
        /// <summary>
        /// Raised by FocusNext before the position changes; the handler fills the TextChangeArgs
        /// with the next change, and args left invalid end the session.
        /// </summary>
        public event TextChangeSelectorMovedEventHandler ShowNextCall;
        public event TextChangeSelectorMovedEventHandler ShowPreviousCall;
        /// <summary>
        /// Raised on Accept before stepping; when the committed change is the last one,
        /// LastChangeCommited follows and the session stops.
        /// </summary>
        public event TextChangeSelectorMovedEventHandler Commited;
        public event TextChangeSelectorMovedEventHandler LastChangeCommited;
        public event EventHandler AllCommited;
        public event EventHandler Canceled;
        public event EventHandler Suspended;
        public event EventHandler Resumed;
        public event EventHandler Stopped;

        /// <summary>
        /// Created anew by each Start and set to null by ClearFields, so every member that uses it
        /// must handle null outside a session.
        /// </summary>
        private TextChangeSelectorUI _SelectorUI;
        private int _ReplacementsCount;
        /// <summary>
        /// Current 1-based position, kept within 1 to _ReplacementsCount by
        /// CorrectReplacementNumber; neither count nor number is reset by ClearFields.
        /// </summary>
        private int _ReplacementNumber;
        /// <summary>
        /// Copied from TextWasChanged after each move; while true, CanMoveSelector refuses a Commit
        /// until the next move.
        /// </summary>
        private bool _CurrentChangeWasApplyed;
        /// <summary>
        /// Reset by ClearFields, so it must be set before each Start and is lost after Stop or
        /// Cancel.
        /// </summary>
        private bool _MoveCaret;
        private System.ComponentModel.IContainer components;

        #region Constructors & destructors
        public TextChangeSelector (System.ComponentModel.IContainer container) : base()
        {
            // Registers with the container before initialization, so disposing the container
            // disposes this selector.
            container.Add(this);
            InitializeComponent();
            this.Initialize();
        }

        public TextChangeSelector () : base()
        {
            InitializeComponent();
            this.Initialize();
        }

        private void InitializeComponent ()
        {
			((ISupportInitialize)(this)).BeginInit();
			((ISupportInitialize)(this)).EndInit();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Members
        protected override void Initialize()
        {
            base.Initialize();
            this.ClearFields();
        }
        #endregion

        #region Control properties
        /// <summary>
        /// Gate for the navigation and accept actions: they are ignored while suspended, hidden or
        /// inactive.
        /// </summary>
        private bool CanProcessAction
        {
            get { return IsActive && IsVisible && !InSuspendState; }
        }

        private bool IsFirstChange
        {
            get { return _ReplacementNumber == 1; }
        }

        private bool IsLastChange
        {
            // True when the position reaches the count, e.g. number 3 of 3, which blocks FocusNext
            // and makes a Commit the final one.
            get { return _ReplacementsCount == _ReplacementNumber; }
        }

        /// <summary>
        /// Forwards to the current UI; a value set before Start is dropped, because Start creates a
        /// new UI.
        /// </summary>
        public string Title
        {
            get
            {
                if (_SelectorUI == null)
                    return string.Empty;
                return _SelectorUI.Title;
            }
            set
            {
                if (_SelectorUI == null)
                    return;
                _SelectorUI.Title = value;
            }
        }

        public bool ShowHint
        {
            get
            {
                if (_SelectorUI == null)
                    return false;
                return _SelectorUI.ShowHint;
            }
            set
            {
                if (_SelectorUI == null)
                    return;
                _SelectorUI.ShowHint = value;
            }
        }

        public bool MoveCaret
        {
            get
            {
                return _MoveCaret;
            }
            set
            {
                _MoveCaret = value;
            }
        }
        #endregion

        #region Control events
        /// <summary>
        /// Builds its args from the UI's current range and text, which still describe the change
        /// just committed, because Stop follows without the UI being updated.
        /// </summary>
        protected void OnLastChangeCommited(TextChangeAction changeAction)
        {
            if (_SelectorUI == null || this.LastChangeCommited == null)
                return;
            TextChangeArgs ea = new TextChangeArgs(this._ActiveDocument, _SelectorUI.Range, _SelectorUI.NewText);
            ea.TextWasChanged = this._CurrentChangeWasApplyed;
            LastChangeCommited(this, ea);
        }

        protected void OnCommited()
        {
            MoveSelector(TextChangeAction.Commit, Commited);
        }

        protected void OnFocusNext()
        {
            MoveSelector(TextChangeAction.FocusNext, ShowNextCall);
        }

        protected void OnFocusPrevious()
        {
            MoveSelector(TextChangeAction.FocusPrevious, ShowPreviousCall);
        }

        protected void OnAllCommited()
        {
            if (this.AllCommited != null)
                AllCommited(this, new EventArgs());
        }

        private void OnSuspended()
        {
            if (this.Suspended != null)
                Suspended(this, new EventArgs());
        }

        private void OnResumed()
        {
            if (this.Resumed != null)
            {
                EventArgs ea = new EventArgs();                
                Resumed(this, ea);
            }
        }

        protected override void OnCanceled()
        {
            if (this.Canceled != null)
                Canceled(this, new EventArgs());
        }

        protected override void OnStopped()
        {
            if (this.Stopped != null)
				Stopped(this, new EventArgs());
        }

        /// <summary>
        /// The UI handlers call the public methods, so UI-driven actions pass the same guards as
        /// calls from code.
        /// </summary>
        private void _SelectorUI_Accepted(object sender, EventArgs e)
        {
            this.Accept();
        }

        private void _SelectorUI_AcceptedAll(object sender, EventArgs e)
        {
            this.AcceptAll();
        }

        private void _SelectorUI_Cancelled(object sender, EventArgs e)
        {
            this.Cancel();
        }

        private void _SelectorUI_FocusedNext(object sender, EventArgs e)
        {
            this.FocusNext();
        }

        private void _SelectorUI_FocusedPrevious(object sender, EventArgs e)
        {
            this.FocusPrevious();
        }

        private void _SelectorUI_Stopped(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void _SelectorUI_Resumed(object sender, EventArgs e)
        {
            this.Resume();
        }

        private void _SelectorUI_Suspended(object sender, EventArgs e)
        {
            this.Suspend();
        }

        protected override void OnPaint(EditorPaintEventArgs ea)
        {
            if (this._SelectorUI != null)
                _SelectorUI.DrawUI(ea);
        }

		/// <summary>
		/// Ends the session when the document it works in closes, so it never points at a closed
		/// document.
		/// </summary>
		protected override void OnDocumentClosing(DocumentEventArgs ea)
		{
            if (IsActive && _ActiveDocument == ea.Document)
                Stop();
		}
		#endregion

        #region Control public properties
        /// <summary>
        /// Reports true when no UI exists, i.e. outside a session.
        /// </summary>
        [Browsable(false)]
        public bool PositionIsWrong
        {
            get
            {
                if (_SelectorUI == null)
                    return true;
                return _SelectorUI.PositionIsWrong;
            }
        }

        [Browsable(false)]
        public System.Drawing.Point Location
        {
            get
            {
                if (_SelectorUI == null)
                    return Point.Empty;
                return _SelectorUI.Location;
            }
        }

        [Browsable(false)]
        public int ReplacementsCount
        {
            get { return _ReplacementsCount; }
        }

        [Browsable(false)]
        public int ReplacementNumber
        {
            get { return _ReplacementNumber; }
        }
        #endregion

        #region Control infrastructure
        /// <summary>
        /// Subscribes every UI event on the newly created UI; called once per Start.
        /// </summary>
        private void InitializeVariables()
        {
            this._SelectorUI = this.CreateSelectorUI();
            this._SelectorUI.Accepted += new EventHandler(_SelectorUI_Accepted);
            this._SelectorUI.AcceptedAll += new EventHandler(_SelectorUI_AcceptedAll);
            this._SelectorUI.Cancelled += new EventHandler(_SelectorUI_Cancelled);
            this._SelectorUI.FocusedNext += new EventHandler(_SelectorUI_FocusedNext);
            this._SelectorUI.FocusedPrevious += new EventHandler(_SelectorUI_FocusedPrevious);
            this._SelectorUI.Stopped += new EventHandler(_SelectorUI_Stopped);
            this._SelectorUI.Resumed += new EventHandler(_SelectorUI_Resumed);
            this._SelectorUI.Suspended += new EventHandler(_SelectorUI_Suspended);
        }

        /// <summary>
        /// Virtual, so subclasses can clear their own state; it runs both from Initialize and at
        /// the end of Stop and Cancel.
        /// </summary>
        protected virtual void ClearFields()
        {
            _CurrentChangeWasApplyed = false;
            _MoveCaret = false;
            this._SelectorUI = null;
        }

        /// <summary>
        /// Clamps into range, e.g. count 3: number 4 becomes 3 and 0 becomes 1. Start requires a
        /// count above 0.
        /// </summary>
        private void CorrectReplacementNumber()
        {
            if (this._ReplacementNumber < 1)
                this._ReplacementNumber = 1;
            if (this._ReplacementNumber > this._ReplacementsCount)
                this._ReplacementNumber = this._ReplacementsCount;
        }

        private void StepIt(TextChangeAction changeAction)
        {
            // A Commit advances like FocusNext, because once a change is committed the session
            // moves on to the next one.
            if ((changeAction == TextChangeAction.Commit) || (changeAction == TextChangeAction.FocusNext))
                this._ReplacementNumber++;
            else if (changeAction == TextChangeAction.FocusPrevious)
                this._ReplacementNumber--;
            this.CorrectReplacementNumber();
        }

        /// <summary>
        /// Adopts the given view when usable and returns true only if it is the editor's active
        /// view. Otherwise it activates the file of the stored document (possibly one kept from
        /// earlier, as Resume relies on) and accepts the resulting active view only if it shows
        /// that document. Any exception yields false.
        /// </summary>
        private bool ValidateView(TextView view)
        {
            if (view != null && !view.IsDisposed && !view.IsDisposing && view.TextDocument != null)
            {
                this._ActiveView = view;
                this._ActiveDocument = (TextDocument)view.TextDocument;

                if (_ActiveView == CodeRush.Documents.ActiveTextView)
                    return true;
            }
            if (_ActiveDocument == null)
                return false;
            try
            {
                CodeRush.File.Activate(_ActiveDocument.FullName);
                TextView newView = CodeRush.Documents.ActiveTextView;
                if (this._ActiveDocument == newView.TextDocument)
                    this._ActiveView = newView;

                return _ActiveView != null &&  _ActiveView == newView;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads both active fields from the editor, so the UI follows a change into another
        /// file. It returns true for any non-null document, even if activation left a different
        /// document active.
        /// </summary>
        private bool ActivateDocument(TextDocument document)
        {
            if (document == null)
                return false;
            if (document != CodeRush.Documents.ActiveTextDocument)
                CodeRush.File.Activate(document.FullName);

            _ActiveDocument = CodeRush.Documents.ActiveTextDocument;
            _ActiveView = CodeRush.Documents.ActiveTextView;
            return true;
        }

        private bool CanStartSelector(TextView view, int replacementsCount, DevExpress.CodeRush.StructuralParser.SourceRange range, string newText)
        {
            // Refuses when already active, with no view, zero or negative count, an empty range or
            // null text.
            return !this.IsActive && view != null && replacementsCount > 0 && !(range.IsEmpty) && newText != null;
        }

        /// <summary>
        /// Example: at 1 of 3, FocusPrevious is refused; at 3 of 3, FocusNext is refused; a missing
        /// subscriber refuses any move.
        /// </summary>
        private bool CanMoveSelector(TextChangeAction changeAction,
                                                TextChangeSelectorMovedEventHandler movedEventHandler)
        {
            if (movedEventHandler == null ||
                ((changeAction == TextChangeAction.Commit) && this._CurrentChangeWasApplyed) ||
                ((changeAction == TextChangeAction.FocusNext) && this.IsLastChange) ||
                ((changeAction == TextChangeAction.FocusPrevious) && this.IsFirstChange))
                return false;
            return true;
        }

        private void MoveSelector(TextChangeAction changeAction,
                                                TextChangeSelectorMovedEventHandler movedEventHandler)
        {
            if (!CanMoveSelector(changeAction, movedEventHandler))
                return;

            TextChangeArgs ea = new TextChangeArgs(this._ActiveDocument);
            // The handler runs before the position is stepped, so it sees the old
            // ReplacementNumber.
            movedEventHandler(this, ea);

           // Checked before validity, since there is no next change to show. E.g. 3 of 3 with
           // Commit: LastChangeCommited is raised, the session stops and the number stays 3.
           if ((changeAction == TextChangeAction.Commit) && this.IsLastChange)
           {
               this.OnLastChangeCommited(changeAction);
               Stop();//we need it to decrease a performance cost - no sense to call TextChangeSelectorUI.UpdateUI()
               return;
            }

            if (!ea.IsValid)
            {
                Stop();
                return;
            }

            try
            {
                // Stepping precedes UpdateUI so the UI shows the new position and count.
                this.StepIt(changeAction);
                if (ActivateDocument(ea.Document))
                {
                    _SelectorUI.UpdateUI(this._ActiveView, this._ReplacementNumber, this._ReplacementsCount, ea.Range, ea.NewText, ea.TextWasChanged);
                    _CurrentChangeWasApplyed = ea.TextWasChanged;
                    // Moves the caret to the start of the new range and scrolls it into view.
                    if (_MoveCaret)
                    {
                        _ActiveView.Caret.MoveTo(ea.Range.Start);
                        _ActiveView.ShowText(ea.Range);
                    }
                }
                else
                    Stop();
            }
            catch (Exception ex)
            {
                Stop();
                Log.SendError($"TextChangeSelector : Can not be moved due to exception : {ex}");
            }
        }
        #endregion

        #region Control overridable methods
        /// <summary>
        /// Switches to the document's view first when the active view shows another document, then
        /// delegates to the view overload.
        /// </summary>
        public void Start(TextDocument document,
                        int replacementsCount, DevExpress.CodeRush.StructuralParser.SourceRange range, string newText)
        {
            TextView currentView = CodeRush.Documents.ActiveTextView;
            if (currentView == null || document == null)
            {
                Log.SendError("TextChangeSelector : active view is null");
                return;
            }
            if (currentView.TextDocument != document)
            {
                CodeRush.File.Activate(document.FullName);
                currentView = CodeRush.Documents.ActiveTextView;
            }
            // currentView may still belong to another document if activation did not switch it.
            // The session is not started in that case.
            if (currentView == null || currentView.TextDocument != document)
            {
                Log.SendError("TextChangeSelector : document could not be activated");
                return;
            }
            Start(currentView, replacementsCount, range, newText);
        }

        public void Start(TextView view,
                        int replacementsCount, DevExpress.CodeRush.StructuralParser.SourceRange range, string newText)
        {
            if (!CanStartSelector(view, replacementsCount, range, newText))
                return;

            // A suspended session is resumed instead of restarted, and the new arguments are
            // ignored.
            if (this.InSuspendState)
            {
                this.Resume();
                return;
            }

            try
            {
                // The UI is created and the selector activated in the editor before the view is
                // checked, so a failed check goes through Stop, which hides that UI and clears the
                // fields.
                InitializeVariables();

                SetActiveCore(true);
                CodeRush.CodeEditor.ActivateSelector(this);
                this._ReplacementNumber = 1;
                this._ReplacementsCount = replacementsCount;
                if (ValidateView(view))
                {
                    // First display: the number argument is omitted here, while the number was
                    // just set to 1.
                    _SelectorUI.UpdateUI(this._ActiveView, this._ReplacementsCount, range, newText);
                    _CurrentChangeWasApplyed = false;
                }
                else
                    this.Stop();
            }
            catch (Exception ex)
            {
                Stop();
                Log.SendException("TextChangeSelector : Can not be activated due to exception", ex);
            }
        }

        /// <summary>
        /// Clears the suspend flag even when inactive. The finally block makes Stopped fire and the
        /// fields clear even if InternalStop throws.
        /// </summary>
        public override void Stop()
        {
            this.InSuspendState = false;
            if (!IsActive)
                return;
            try
            {
                this.InternalStop();
            }
            finally
            {
                this.OnStopped();
                this.ClearFields();
            }
        }

        /// <summary>
        /// Shared by Stop and Cancel; they differ only in the event raised and in Cancel's extra
        /// visibility check.
        /// </summary>
        private void InternalStop()
        {
            SetActiveCore(false);
            CodeRush.CodeEditor.DeactivateSelector(this);
            _SelectorUI.HideUI();
        }

        public override void FocusNext()
        {
            if (!CanProcessAction)
                return;
            this.OnFocusNext();
        }

        public override void FocusPrevious()
        {
            if (!CanProcessAction)
                return;
            this.OnFocusPrevious();
        }

        public override void Accept()
        {
            if (!CanProcessAction)
                return;
            this.OnCommited();
        }

        /// <summary>
        /// Hides the UI before raising AllCommited. Stop runs in finally, so the session ends and
        /// Stopped fires after AllCommited even if a handler throws.
        /// </summary>
        public override void AcceptAll()
        {
            if (!CanProcessAction)
                return;
            try
            {
                this._SelectorUI.HideUI();
                this.OnAllCommited();
            }
            finally
            {
                Stop();
            }
        }

        /// <summary>
        /// Unlike Stop, this requires the selector to be visible and raises Canceled instead of
        /// Stopped.
        /// </summary>
        public override void Cancel()
        {
            if (!IsActive || !IsVisible)
                return;

            this.InSuspendState = false;
            try
            {
                this.InternalStop();
            }
            finally
            {
                this.OnCanceled();
                this.ClearFields();
            }
        }

        /// <summary>
        /// If the UI cannot suspend, the session is stopped instead of being left half suspended.
        /// </summary>
        public override void Suspend()
        {
            if (this.InSuspendState || !IsVisible || !IsActive)
                return;
            if (!this._SelectorUI.Suspend())
            {
                this.Stop();
                return;
            }
            this.InSuspendState = true;
            this.OnSuspended();
        }

        public override void Resume()
        {
            if (!this.InSuspendState)
                return;
            // The view is checked again only when the selector is not visible. A failed check or a
            // UI that cannot resume stops the session.
            if ((!IsVisible && !this.ValidateView(_ActiveView)) || !this._SelectorUI.Resume())
            {
                this.Stop();
                return;
            }
            this.InSuspendState = false;
            this.OnResumed();
        }

        /// <summary>
        /// Override to supply a derived UI; it is called once per Start, from InitializeVariables.
        /// </summary>
        protected virtual TextChangeSelectorUI CreateSelectorUI()
        {
            return new TextChangeSelectorUI();
        }
        #endregion
    }
}
