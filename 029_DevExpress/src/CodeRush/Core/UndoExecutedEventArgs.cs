/*
 * Extends UndoEventArgs with an undo-marker flag and cookie. SetValues fills them and ClearValues
 * resets them, so one instance can be reused across raises.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    //**** This event occur after an Undo Unit was executed ****
    public class UndoExecutedEventArgs : UndoEventArgs
    {
        private bool _IsUndoMarker;
        private int _UndoMarkerCookie;

        internal UndoExecutedEventArgs()
            : base()
        {
        }

        internal UndoExecutedEventArgs(string description, bool isUndoMarker, int undoMarkerCookie)
        {
            SetValues(description, isUndoMarker, undoMarkerCookie);
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();
            _IsUndoMarker = false;
            // After ClearValues the cookie reads Int32.MinValue, whereas the parameterless
            // constructor leaves it at 0 until the first ClearValues.
            _UndoMarkerCookie = Int32.MinValue;
        }

        /// <summary>
        /// Virtual so that UndoExecutingEventArgs can reset its own state as well; because the
        /// three-argument constructor calls it, constructing the derived class runs the override.
        /// </summary>
        protected internal virtual void SetValues(string description, bool isUndoMarker, int undoMarkerCookie)
        {
            base.SetValues(description);
            _IsUndoMarker = isUndoMarker;
            _UndoMarkerCookie = undoMarkerCookie;
        }

        public bool IsUndoMarker
        {
            get
            {
                return _IsUndoMarker;
            }
        }

        public int UndoMarkerCookie
        {
            get
            {
                return _UndoMarkerCookie;
            }
        }
    }
}
