using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Raises CaretMoved and SelectionChanged: after each keystroke, mouse click and text change in
    /// the editor, and after each caret or selection move the core makes (CheckNavigation), it
    /// compares the active view's caret and selection with the ones it saw last and reports what
    /// changed, with why. While disabled (a rollback of edits that the user shouldn't see as
    /// navigation), nothing is reported, and the positions at enabling count as the last seen.
    /// </summary>
    sealed class NavigationMonitor : Monitor
    {
        int _DisableCount;
        CaretPosition _LastCaret;
        TextView _LastView;
        SourceRange _LastSelection = SourceRange.Empty;

        protected internal override void InitializeMonitor(InitializeCause cause)
        {
            EventNexus.KeyUp += ehKeyUp;
            EventNexus.EditorMouseUp += ehEditorMouseUp;
            EventNexus.TextChanged += ehTextChanged;
        }

        protected internal override void FinalizeMonitor(FinalizeCause cause)
        {
            EventNexus.KeyUp -= ehKeyUp;
            EventNexus.EditorMouseUp -= ehEditorMouseUp;
            EventNexus.TextChanged -= ehTextChanged;
            _LastCaret = null;
            _LastView = null;
        }

        protected internal override string Name
        {
            get { return "NavigationMonitor"; }
        }

        void ehKeyUp(KeyUpEventArgs ea)
        {
            Check(CaretMovedReason.KeyboardNavigation, SelectionChangedReason.KeyboardNavigation);
        }

        void ehEditorMouseUp(EditorMouseEventArgs ea)
        {
            Check(CaretMovedReason.MouseClick, SelectionChangedReason.MouseClick);
        }

        /// <summary>
        /// The caret that a text change moved is reported once the change is handled (posted to the UI thread where
        /// there is one), as the links and markers that follow the text take its new ranges after TextChanged.
        /// </summary>
        void ehTextChanged(TextChangedEventArgs ea)
        {
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            if (context != null)
                context.Post(state => Check(CaretMovedReason.TextChange, SelectionChangedReason.TextChange), null);
            else
                Check(CaretMovedReason.TextChange, SelectionChangedReason.TextChange);
        }

        /// <summary>
        /// Reports a caret or selection move the core has just made.
        /// </summary>
        internal void CheckNavigation()
        {
            Check(CaretMovedReason.Unknown, SelectionChangedReason.Unknown);
        }

        internal void Disable()
        {
            _DisableCount++;
        }

        internal void Enable()
        {
            if (_DisableCount == 0)
                return;
            _DisableCount--;
            if (_DisableCount == 0)
                Remember(CodeRush.TextViews == null ? null : CodeRush.TextViews.Active);
        }

        void Remember(TextView view)
        {
            _LastView = view;
            _LastCaret = view == null ? null : CaretPosition.GetCurrentPosition(view);
            _LastSelection = view == null || view.Selection == null ? SourceRange.Empty : view.Selection.Range;
        }

        void Check(CaretMovedReason caretReason, SelectionChangedReason selectionReason)
        {
            if (_DisableCount > 0 || CodeRush.TextViews == null)
                return;
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;
            CaretPosition oldCaret = _LastCaret;
            CaretPosition newCaret = CaretPosition.GetCurrentPosition(view);
            SourceRange oldSelection = view == _LastView ? _LastSelection : SourceRange.Empty;
            SourceRange newSelection = view.Selection == null ? SourceRange.Empty : view.Selection.Range;
            bool anchorIsAtStart = view.Selection != null && view.Selection.AnchorIsAtStart;
            Remember(view);
            if (newCaret != null && !newCaret.Equals(oldCaret))
                EventNexus.OnCaretMoved(new CaretMovedEventArgs(oldCaret, newCaret, caretReason));
            if (!newSelection.Equals(oldSelection))
                EventNexus.OnSelectionChanged(new SelectionChangedEventArgs(view, oldSelection, newSelection, anchorIsAtStart, selectionReason));
        }

    }
}
