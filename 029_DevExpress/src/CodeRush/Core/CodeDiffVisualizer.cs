/*
 * Highlights, inside an editor text view, how the current text of a source range differs from an
 * earlier version of it. Show diffs the old code against the range's current text with
 * CodeComparer, turns each non-blank change into a TextViewLineMarker, saves the text of the range
 * and activates the markers. Hide deactivates them and, unless asked to keep them, writes the
 * saved text back. While it is active and its view is the editor's active view, the instance draws
 * the markers on every background paint and swallows Backspace and Delete typed on a marked line.
 * The event subscriptions are made at construction and removed only in Dispose.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.ComponentModel;
    using System.Collections;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.ZenmeRix.TextBuffers;
    using StringHelper = DevExpress.CodeRush.StructuralParser.StringHelper;

    /// <summary>
    /// Shows the differences between two code fragments in a text view.
    /// </summary>
    public class CodeDiffVisualizer : Component, ISupportInitialize, ICodeDiffVisualizer
    {
        /// <summary>
        /// Names the undo marker and the compound action this class creates, and prefixes its error
        /// log message.
        /// </summary>
        private const string STR_ClassIdentifier = "CodeComparer";
        /// <summary>
        /// Holds the id returned by UndoStack.InsertMarker so ReturnToUndoMarker can roll back to
        /// that point.
        /// </summary>
        private int _UndoMarker = 0;
        /// <summary>
        /// Markers built by DefineTextViewMarkers; every loop over the list skips entries that are
        /// not TextViewLineMarker.
        /// </summary>
        private ArrayList _TextViewMarkers = null;
        /// <summary>
        /// The view passed to a successful Show, cleared again by Hide; IsVisible compares it with
        /// the editor's active view.
        /// </summary>
        private TextView _ActiveView = null;
        private bool _IsActive = false;
        /// <summary>
        /// The saved text and the two edit points record what the shown range held and where, so
        /// RestoreInitialCode can put the text back.
        /// </summary>
        private string _SavedCode = null;
        private EditPoint _StartCodePoint = null;
        private EditPoint _EndCodePoint = null;
        /// <summary>
        /// The handlers are kept in fields so FinalizeEvents can unsubscribe the same delegate
        /// instances it subscribed.
        /// </summary>
        private EditorPaintEventHandler _PaintEventHandler = null;
        private DevExpress.CodeRush.Core.KeyPressedEventHandler _KeyPressedEventHandler = null;
        private System.ComponentModel.IContainer components;

        /// <summary>
		/// Creates a new instance.
        /// </summary>
        /// <param name="container">The container.</param>
        public CodeDiffVisualizer(System.ComponentModel.IContainer container)
        {
            // Registering with the container lets it dispose this component; a null container
            // throws here, before any event is subscribed.
            container.Add(this);
            InitializeComponent();
            // Both constructors run Initialize, which subscribes to EventNexus events, so every
            // instance stays subscribed until it is disposed.
            Initialize();
        }
		
        /// <summary>
		/// Creates a new instance.
        /// </summary>
        public CodeDiffVisualizer()
        {
            InitializeComponent();
            Initialize();
        }

		#region Component Designer generated code
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion		
		/// <summary>
		/// Releases resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only on explicit disposal: unsubscribing first keeps paint and key events away while
			// Hide(false) writes the saved text back into the document.
			if(disposing)
			{
				FinalizeEvents();
				Hide(false);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region BeginInit/EndInit
		/// <summary>
		/// Signals the component you are about to begin your initialization process.
		/// </summary>
		public void BeginInit()
		{
		}
		
		/// <summary>
		/// Signals the component you have finished your initialization process.
		/// </summary>
		public void EndInit()
		{
		}
		#endregion
		
		#region Initialize

		/// <summary>
		/// Virtual and called from both constructors, so an override runs before a derived class's
		/// constructor body has run.
		/// </summary>
		protected virtual void Initialize()
		{
            this._IsActive = false;
			this._ActiveView = null;
            this._TextViewMarkers = new ArrayList();
            this._PaintEventHandler = null;
            this._KeyPressedEventHandler = null;

			InitializeEvents();
		}

        private void InitializeEvents()
        {
            this._PaintEventHandler = new EditorPaintEventHandler(this.EventNexus_EditorPaintBackground);
            EventNexus.EditorPaintBackground += this._PaintEventHandler;

            this._KeyPressedEventHandler = new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.EventNexus_KeyPressed);
            EventNexus.KeyPressed += this._KeyPressedEventHandler;
        }

        private void FinalizeEvents()
        {
            if (this._PaintEventHandler != null)
            {
                EventNexus.EditorPaintBackground -= this._PaintEventHandler;

                this._PaintEventHandler = null;
            }

            if(this._KeyPressedEventHandler != null)
            {
                EventNexus.KeyPressed -= this._KeyPressedEventHandler;

                this._KeyPressedEventHandler = null;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Joins elements startLine through startLine + linesCount - 1 with CRLF and trims the
        /// result; for the array a, b, c with startLine 1 and linesCount 5 it returns b and c
        /// separated by one CRLF. A null array or a startLine past the end gives an empty string.
        /// </summary>
        private string GetLinesFromArray(string[] array, int startLine, int linesCount)
        {
            string acc = string.Empty;

            if (array == null || startLine >= array.Length)
                return acc;

            for (int i = startLine; i < startLine + linesCount; i++)
            {
                // Indices below zero or past the end are skipped, so only the overlap with the
                // array contributes.
                if (i >= 0 && i < array.Length)
                    acc += array[i] + "\r\n";
            }

            return acc.Trim();
        }

        private string ChangeKindToString(CodeChangeKind changeKind)
        {
            switch (changeKind)
            {
                case CodeChangeKind.Add:
                    return "-- NewLines --\r\n";
                case CodeChangeKind.Delete:
                    return "-- DeletedLines --\r\n";
                case CodeChangeKind.Modify:
                    return "-- ModifiedLines --\r\n";
                default:
                    return String.Empty;
            }
        }

        private string ChangeRecToString(ChangeRec change, string[] destCode)
        {
            string answer = String.Empty;

            if (change == null)
                return answer;

            return String.Format("{0}{1}){2}", this.ChangeKindToString(change.ChangeKind), change.ModifiedLine, change.ModifiedCode);
        }

        /// <summary>
        /// Used by the key handler: true when any current marker contains the caret, false when the
        /// caret is empty or there are no markers.
        /// </summary>
        private bool CaretInMarkedLine()
        {
            SourcePoint caret = DevExpress.CodeRush.Core.CodeRush.Caret.SourcePoint;

            if(caret.IsEmpty || this._TextViewMarkers == null || this._TextViewMarkers.Count == 0)
                return false;

            for(int i = 0; i < this._TextViewMarkers.Count; i++)
            {
                if(this._TextViewMarkers[i] is TextViewLineMarker)
                {
                    TextViewLineMarker marker = (TextViewLineMarker)this._TextViewMarkers[i];

                    if(marker.Contains(caret))
                        return true;
                }
            }

            return false;
        }

        private void PasteUndoMarker()
        {
            this._UndoMarker = DevExpress.CodeRush.Core.CodeRush.UndoStack.InsertMarker(STR_ClassIdentifier);
        }

        /// <summary>
        /// A failed rollback is logged as an error and swallowed, so the exception never reaches
        /// the caller.
        /// </summary>
        private void ReturnToUndoMarker()
        {
            try
            {
                DevExpress.CodeRush.Core.CodeRush.UndoStack.RollbackToMarker(this._UndoMarker);
            }
            catch
            {
                LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendError(string.Format("{0} : can not return to the undo pos", STR_ClassIdentifier));
            }
        }

        /// <summary>
        /// Stores the text of the range plus edit points at both ends; RestoreInitialCode reads the
        /// edit points' current line and offset, not the original range, and only the end point is
        /// made pushable. A null document or an empty range stores nothing.
        /// </summary>
        private void SaveInitialCode(TextDocument document, SourceRange range)
        {
            if(document == null || range.IsEmpty)
                return;

            this._SavedCode = document.GetText(range);

            this._StartCodePoint = DevExpress.CodeRush.Core.CodeRush.EditPoints.New(document, range.Start);
            this._EndCodePoint = DevExpress.CodeRush.Core.CodeRush.EditPoints.New(document, range.End);

            this._EndCodePoint.SetOption(EditPointOptions.Pushable, true);
        }

        /// <summary>
        /// Replaces the text between the two edit points with the saved copy; does nothing when no
        /// complete state was saved or the edit point has no document.
        /// </summary>
        private void RestoreInitialCode()
        {
            if(this._SavedCode == null || this._StartCodePoint == null || this._EndCodePoint == null)
                return;

            TextDocument document = this._StartCodePoint.TextDocument;

            if(document == null)
                return;

            document.SetText(this._StartCodePoint.Line, this._StartCodePoint.Offset, this._EndCodePoint.Line, this._EndCodePoint.Offset, this._SavedCode);
        }

        /// <summary>
        /// True when the marker's MarkerLine equals any entry of forbiddedLines; a null or empty
        /// array forbids nothing.
        /// </summary>
        private bool IsForbedded(int[] forbiddedLines, TextViewLineMarker marker)
        {
            if(forbiddedLines == null || forbiddedLines.Length == 0 || marker == null)
                return false;

            int arrLength = forbiddedLines.Length;

            for(int i = 0; i < arrLength; i++)
            {
                if(marker.MarkerLine == forbiddedLines[i])
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the old markers first, so a false result always leaves the list empty. Diffs
        /// oldCode against the range's current text and keeps one marker per change whose code is
        /// not blank and whose line is not forbidden; returns true only if at least one marker was
        /// kept.
        /// </summary>
        private bool DefineTextViewMarkers(TextView view, SourceRange range, string oldCode, int[] forbiddedLines)
        {
            this._TextViewMarkers.Clear();
			
            if(view == null || view.TextDocument == null || range.IsEmpty)
                return false;

            TextDocument document = view.TextDocument;
            string newCode = document.GetText(range);
            CodeComparer comparer = new CodeComparer();
            CodeChangeCollection changes = comparer.GetChanges(oldCode, newCode);

            if(changes == null || changes.Count == 0)
                return false;

            int changesCount = 0;

            for(int i = 0; i < changes.Count; i++)
            {
                // Whitespace-only changes get no marker and are not counted.
                if(changes[i].ModifiedCode.Trim() == String.Empty)
                    continue;

                TextViewLineMarker marker = changes[i].ToTextViewLineMarker(view, range.Start);

                if(marker != null && !this.IsForbedded(forbiddedLines, marker))
                {
                    // Only for the first change: when it and the next change are both deletions at
                    // the same modified line, the first marker is told not to keep spaces for the
                    // next line. The changes.Count > 1 test keeps changes[i + 1] in range.
                    if(i == 0 && changes.Count > 1
                        && changes[i].ChangeKind == CodeChangeKind.Delete
                        && changes[i + 1].ChangeKind == CodeChangeKind.Delete
                        && changes[i].ModifiedLine == changes[i + 1].ModifiedLine)
                    {
                        marker.KeepSpacesForNextLine = false;
                    }

                    this._TextViewMarkers.Add(marker);
                    changesCount++;
                }
            }

            return (changesCount > 0);
        }

        private void ActivateTextViewMarkers()
        {
            if(this._TextViewMarkers == null || this._TextViewMarkers.Count == 0)
                return;

            for(int i = 0; i < this._TextViewMarkers.Count; i++)
            {
                if(this._TextViewMarkers[i] is TextViewLineMarker)
                {
                    TextViewLineMarker marker = this._TextViewMarkers[i] as TextViewLineMarker;

                    marker.Activate();
                }
            }
        }

        private void DeActivateTextViewMarkers()
        {
            if(this._TextViewMarkers == null || this._TextViewMarkers.Count == 0)
                return;

            for(int i = 0; i < this._TextViewMarkers.Count; i++)
            {
                if(this._TextViewMarkers[i] is TextViewLineMarker)
                {
                    TextViewLineMarker marker = this._TextViewMarkers[i] as TextViewLineMarker;

                    marker.Deactivate();
                }
            }
        }

        private void ClearTextViewMarkers()
        {
            try
            {
                this.DeActivateTextViewMarkers();
            }
            finally
            {
                if(this._TextViewMarkers != null)
                    this._TextViewMarkers.Clear();
            }
        }

        private void PaintMarkers(EditorPaintEventArgs ea)
        {
            if(ea == null || this._TextViewMarkers == null || this._TextViewMarkers.Count == 0)
                return;

            for(int i = 0; i < this._TextViewMarkers.Count; i++)
            {
                if(this._TextViewMarkers[i] is TextViewLineMarker)
                {
                    TextViewLineMarker marker = (TextViewLineMarker)this._TextViewMarkers[i];

                    marker.Draw(ea);
                }
            }
        }

        #endregion

        #region Public methods

        public void Show(TextView view, SourceRange range, string oldCode)
        {
            this.Show(view, range, oldCode, null);
        }

        /// <summary>
        /// Ignored while already active, so a second Show needs a Hide first. The instance becomes
        /// active only when at least one marker was built; otherwise nothing is saved, activated or
        /// repainted.
        /// </summary>
        public void Show(TextView view, SourceRange range, string oldCode, int[] forbiddedLines)
        {
            if(this._IsActive)
                return;

            SourcePoint start = range.Start;

            if(!string.IsNullOrEmpty(oldCode))
                start = new SourcePoint(start.Line, 1);

            SourcePoint end = range.End;
            SourceRange fixedRange = new SourceRange(start, end);
            
            if (this.DefineTextViewMarkers(view, range, oldCode, forbiddedLines))
            {
                this._IsActive = true;
                this._ActiveView = view;
                // The text is captured before the markers are activated, and this copy is what
                // Hide writes back.
                this.SaveInitialCode(view.TextDocument, fixedRange);
                ITextBuffer textBuffer = (ITextBuffer)view.TextDocument;
                // Marker activation and the repaint run inside a compound action on the view's
                // buffer, named by STR_ClassIdentifier and closed when the using block ends.
                using (textBuffer.NewCompoundAction(STR_ClassIdentifier))
                {
                    this.ActivateTextViewMarkers();

                    this._ActiveView.Invalidate();
                }
            }
        }

        public void Hide()
        {
            this.Hide(false);
        }

        /// <summary>
        /// Returns at once when not active. Markers are cleared first, the saved text is written
        /// back unless leaveMarkersAsComments is true, and the view is repainted and released.
        /// </summary>
        public void Hide(bool leaveMarkersAsComments)
        {
            if(!this._IsActive)
                return;
		
			try
			{
				this.ClearTextViewMarkers();
			
				if(!leaveMarkersAsComments)
					this.RestoreInitialCode();
				
				if(this._ActiveView != null)
				{
					this._ActiveView.Invalidate();
					this._ActiveView = null;
				}
			}
			finally
			{
				// Reset in the finally block, so a failure part way through still lets a later
				// Show run.
				this._IsActive = false;
			}
        }

        #endregion

        #region EventHandlers

        private void EventNexus_EditorPaintBackground(EditorPaintEventArgs ea)
        {
            // Paints only while active and while the shown view is the editor's active view.
            if (!this.CanProcessEvents)
                return;

            this.PaintMarkers(ea);
        }

        private void EventNexus_KeyPressed(DevExpress.CodeRush.Core.KeyPressedEventArgs ea)
        {
            if (!this.CanProcessEvents)
                return;

            int keyCode = ea.KeyCode;

            // Backspace and Delete are eaten only when the caret is on a marked line; other keys,
            // and these keys elsewhere, pass through.
            if(keyCode == (int)System.Windows.Forms.Keys.Back || keyCode == (int)System.Windows.Forms.Keys.Delete)
            {
                if(this.CaretInMarkedLine())
                    ea.EatKey();
            }
            
        }

        #endregion

        #region Public properties

        protected bool CanProcessEvents
        {
            // The event handlers run only when both hold, so an inactive instance or one whose
            // view is not active ignores paint and key events.
            get { return this.IsActive && this.IsVisible; }
        }

        public bool IsActive
        {
            get { return this._IsActive; }
        }

        public bool IsVisible
        {
            get { return this._ActiveView != null && this._ActiveView == DevExpress.CodeRush.Core.CodeRush.TextViews.Active; }
        }
        
        #endregion
    }
}
