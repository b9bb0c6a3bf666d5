/*
 * Carries an action and its parsed parameters to availability handlers, which report back through
 * Available; ClearValues and SetParameters let an instance be reset and refilled.
 */
using System;
namespace DevExpress.CodeRush.Core
{
    public class CheckActionAvailabilityEventArgs : EventArgs
    {
        #region Private Attributes
        private Action _Action;
        private ParameterCollection _Parameters;
        private bool _Available;
        #endregion
        /// <summary>
        /// Chains with an empty parameter string, so Parameters is never null after construction.
        /// </summary>
        internal CheckActionAvailabilityEventArgs(Action action) : this(action, string.Empty) { }
        internal CheckActionAvailabilityEventArgs(Action action, string parameters)
        {
            _Action = action;
            SetParameters(parameters);
        }
        #region Friend Methods
        /// <summary>
        /// Empties the existing collection in place rather than replacing it, unlike SetParameters.
        /// </summary>
        internal void ClearValues()
        {
            _Available = false;
            _Action = null;
            _Parameters.Clear();
        }
        internal void SetParameters(string parameters)
        {
            // Builds a fresh collection on each call, so references previously read from
            // Parameters keep their old values.
            _Parameters = new ParameterCollection();
            _Parameters.AssignValues(parameters);
        }
        #endregion
        #region Public Properties
        public Action Action
        {
            get { return _Action; }
            set { _Action = value; }
        }
        public bool Available
        {
            get { return _Available; }
            set { _Available = value; }
        }
        public ParameterCollection Parameters
        {
            get { return _Parameters; }
        }
        #endregion
    }
}
