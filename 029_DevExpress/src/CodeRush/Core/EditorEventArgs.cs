/*
 * Serves as base event data for editor events and holds the text view involved. ClearValues and
 * SetValues are virtual so subclasses can extend reset and refill. The parameterless constructor
 * calls ClearValues, which runs any subclass override before that subclass's constructor body.
 */
using System;

namespace DevExpress.CodeRush.Core
{
    public class EditorEventArgs : EventArgs
    {
        #region Private members

        private TextView _TextView;

        #endregion Private members

        internal EditorEventArgs()
        {
            ClearValues();
        }

        internal EditorEventArgs(TextView view)
        {
            SetValues(view);
        }

        protected internal virtual void ClearValues()
        {
            _TextView = null;
        }

        protected internal virtual void SetValues(TextView view)
        {
            _TextView = view;
        }

        public override String ToString()
        {
            if (_TextView != null)
                return _TextView.ToString();
            else
                return "TextView is not assigned.";
        }

        public TextView TextView
        {
            get { return _TextView; }
        }
    }
}
