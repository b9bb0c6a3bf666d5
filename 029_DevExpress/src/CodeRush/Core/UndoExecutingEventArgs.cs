/*
 * Adds a writable Cancel flag to the undo-marker arguments. SetValues and ClearValues both reset
 * it to false, so a reused instance never carries one handler's cancel into the next raise.
 */
namespace DevExpress.CodeRush.Core
{
    //**** This event occur before an Undo Unit is executed ****
    public class UndoExecutingEventArgs : UndoExecutedEventArgs
    {
        private bool _Cancel;

        internal UndoExecutingEventArgs()
            : base()
        {
        }

        internal UndoExecutingEventArgs(string description, bool isUndoMarker, int undoMarkerCookie) : base(description, isUndoMarker, undoMarkerCookie)
        {
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();
            _Cancel = false;
        }

        protected internal override void SetValues(string description, bool isUndoMarker, int undoMarkerCookie)
        {
            base.SetValues(description, isUndoMarker, undoMarkerCookie);
            _Cancel = false;
        }

        public bool Cancel
        {
            get
            {
                return _Cancel;
            }
            set
            {
                _Cancel = value;
            }
        }
    }
}
