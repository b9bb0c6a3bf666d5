/*
 * Remembers where a text view was scrolled, its top line and visible line count, along with the
 * document's full name. A DocumentRenamed subscription keeps that name current. Restore reuses the
 * view if it is still alive, or else opens the document's first view by name, then scrolls it back
 * and focuses it. Disposing removes the event subscription.
 */
using System;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class ViewPosition : DisposableObject
    {
        private int _TopLine;
        private int _LinesInView;
        private TextView _TextView;
        private string _FullDocName;

        public ViewPosition(TextView textView)
        {
            if (textView == null)
                throw new ArgumentNullException("textView");
            // Line values are captured once and never refreshed.
            _LinesInView = textView.VisibleLineCount;
            _TopLine = textView.TopLine;
            _TextView = textView;
            TextDocument doc = textView.TextDocument;
            // A view with no document keeps no name and does not subscribe to rename events.
            if (doc == null)
                return;
            _FullDocName = doc.FullName;
            // The static event holds a reference to this object until UnsubscribeEvents or Dispose
            // runs.
            EventNexus.DocumentRenamed += new DocumentRenamedEventHandler(EventNexus_DocumentRenamed);
        }

        protected override void Dispose(bool disposing)
        {
			if (disposing)
				UnsubscribeEvents();
        }

        private void EventNexus_DocumentRenamed(DocumentRenamedEventArgs e)
        {
            // Only a rename of the tracked document changes the stored name.
            if (_FullDocName == e.OldName)
                _FullDocName = e.NewName;
        }

        /// <summary>
        /// Returns null for a disposed or disposing view, without trying to find a replacement.
        /// </summary>
        public TextView GetTextView()
        {
            if(_TextView == null)
                return null;
            if(_TextView.IsDisposed || _TextView.IsDisposing)
                return null;
            return _TextView;
        }

        public TextView Restore()
        {
            // A dead view is replaced by the first view of the document found under the tracked
            // name, so a renamed file can still be found.
            if (_TextView == null || _TextView.IsDisposed || _TextView.IsDisposing)
            {
                TextDocument doc = CodeRush.Documents.GetTextDocument(_FullDocName);
                if (doc != null)
                    _TextView = doc.FirstView;
            }
            if(_TextView == null)
                return null;
            // Only the top line is restored; LinesInView is not applied.
            _TextView.SetTopLine(_TopLine);
            _TextView.SetFocus();
            return _TextView;
        }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void UnsubscribeEvents()
		{
			// Removing a handler that was never added does nothing, so this is harmless when the
			// constructor skipped subscribing.
			EventNexus.DocumentRenamed -= EventNexus_DocumentRenamed;
		}

        public string FullDocName { get { return _FullDocName; } }
        public int LinesInView { get { return _LinesInView; } }
        public int TopLine { get { return _TopLine; } }
    }
}
