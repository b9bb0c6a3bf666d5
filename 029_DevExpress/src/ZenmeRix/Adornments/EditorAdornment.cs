/*
 * Base for adornments that place one view-level adornment in each text view and remember it per
 * view. RefreshViewAdornments creates the view adornment through the abstract GetTextViewAdornment
 * when none is stored, or replaces it when ShouldUpdateAdornmentForView agrees.
 * RemoveViewAdornments strips all of them from their views.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments
{
    public abstract class EditorAdornment : AdornmentBase
    {
        #region Fields
        /// <summary>
        /// Holds one adornment per view. An entry is added only after its view adornment is
        /// created, and it is removed together with the view's copy.
        /// </summary>
        private Dictionary<TextView, TextViewAdornment> _Adornments;
        /// <summary>
        /// The holder name passed to TextView.AddAdornment with each view adornment.
        /// </summary>
        private string _Holder;
        #endregion

        #region Constructors
        public EditorAdornment()
            : this(String.Empty, String.Empty)
        {
        }
        public EditorAdornment(string holder, string feature)
            : base(feature)
        {
            _Adornments = new Dictionary<TextView, TextViewAdornment>();
            _Holder = holder;
        }
        #endregion Constructors

        #region Virtual Methods
        protected abstract TextViewAdornment GetTextViewAdornment(TextView textView);
        #endregion Virtual Methods

        #region Routines
        /// <summary>
        /// Removes the adornment from both the view and the map so the two stay in step; a null
        /// adornment leaves both untouched.
        /// </summary>
        private void RemoveViewAdornment(TextView view, TextViewAdornment oldViewAdornment)
        {
            if (oldViewAdornment == null)
                return;

            view.RemoveAdornment(oldViewAdornment);
            _Adornments.Remove(view);
        }
        /// <summary>
        /// A null result from GetTextViewAdornment stores nothing, so the next refresh tries again.
        /// Dictionary.Add would throw if the view already had an entry, which RefreshViewAdornments
        /// avoids by removing the old one first.
        /// </summary>
        private void AddViewAdornment(TextView view)
        {
            if (view == null)
                return;

            TextViewAdornment viewAdornment = GetTextViewAdornment(view);
            if (viewAdornment == null)
                return;

            _Adornments.Add(view, viewAdornment);
            view.AddAdornment(_Holder, viewAdornment);
        }
        private TextViewAdornment GetStoredAdornmentForView(TextView view)
        {
            TextViewAdornment oldViewAdornment = null;
            if (!_Adornments.TryGetValue(view, out oldViewAdornment))
                return null;

            return oldViewAdornment;
        }
        #endregion Routines

        #region Virtual Methods
        /// <summary>
        /// Because the default answer is true, every refresh replaces an existing view adornment.
        /// </summary>
        protected virtual bool ShouldUpdateAdornmentForView(TextView textView, TextViewAdornment viewAdornment)
        {
            return true;
        }
        #endregion Virtual Methods

        #region Public methods
        public void RefreshViewAdornments(TextView view)
        {
            if (view == null)
                return;

            TextViewAdornment storedAdornment = GetStoredAdornmentForView(view);
            if (storedAdornment == null)
                AddViewAdornment(view);
            else
            {
                if (ShouldUpdateAdornmentForView(view, storedAdornment))
                {
                    RemoveViewAdornment(view, storedAdornment);
                    AddViewAdornment(view);
                }
            }
        }
        /// <summary>
        /// The map is cleared after the loop because removing entries from a Dictionary while
        /// enumerating it would throw.
        /// </summary>
        public void RemoveViewAdornments()
        {
            if (_Adornments == null)
                return;
            foreach (KeyValuePair<TextView, TextViewAdornment> keyValue in _Adornments)
            {
                TextView textView = keyValue.Key;
                TextViewAdornment viewAdornment = keyValue.Value;
                if (textView != null && viewAdornment != null)
                    textView.RemoveAdornment(viewAdornment);
            }
            _Adornments.Clear();
        }
        #endregion Public methods

        #region Public Properties
        public string Holder
        {
            get { return _Holder; }
            set { _Holder = value; }
        }
        #endregion Public Properties
    }
}
