/*
 * Represents one adornment over a document range and fans it out into one view adornment per text
 * view. Every constructor resolves to a start and end DocPoint. RegisterAdornmentForView binds a
 * view to those points, asks the subclass for a view adornment, copies stored properties onto it
 * and keeps it in a list. Property values live in a dictionary so that views registered later
 * receive them, and SetValue also pushes them to views already registered. The holder calls
 * HandleAddedToHolder and HandleRemovedFromHolder, and removal disposes the DocPoints.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public abstract class TextDocumentAdornment : AdornmentBase {
        private List<TextViewAdornment> _Adornments;

        public TextDocumentAdornment(SourceRange range) : this(string.Empty, range) { }
        public TextDocumentAdornment(string feature, SourceRange range) : this(feature, range.Start, range.End) { }

        public TextDocumentAdornment(SourcePoint point) : this(string.Empty, point) { }
        /// <summary>
        /// A single SourcePoint is passed twice, so DocPoint.From runs once for the start and once
        /// for the end.
        /// </summary>
        public TextDocumentAdornment(string feature, SourcePoint point) : this(feature, point, point) { }

        public TextDocumentAdornment(SourcePoint start, SourcePoint end) : this(string.Empty, start, end) { }
        public TextDocumentAdornment(string feature, SourcePoint start, SourcePoint end) : this(feature, DocPoint.From(start), DocPoint.From(end)) { }

        public TextDocumentAdornment(DocRange range) : this(string.Empty, range) { }
        public TextDocumentAdornment(string feature, DocRange range) : this(feature, range.Start, range.End) { }

        public TextDocumentAdornment(DocPoint point) : this(string.Empty, point) { }
        /// <summary>
        /// Here the start and end are the same DocPoint object.
        /// </summary>
        public TextDocumentAdornment(string feature, DocPoint point) : this(feature, point, point) { }

        public TextDocumentAdornment(DocPoint start, DocPoint end) : this(string.Empty, start, end) { }
        public TextDocumentAdornment(string feature, DocPoint start, DocPoint end) : base(feature) {
            _Start = start;
            _End = end;
            _Adornments = new List<TextViewAdornment>();
            _KeyValues = new Dictionary<string, object>();
        }
        Dictionary<string, object> _KeyValues;
        DocPoint _Start, _End;
        private void TransferProperties(TextViewAdornment adornment) {
            if (adornment == null) return;
            foreach (KeyValuePair<string, object> pair in _KeyValues)
                adornment.SetValue(pair.Key, pair.Value);
        }
        protected abstract TextViewAdornment NewAdornment(string feature, IElementFrame frame);
        /// <summary>
        /// Returns null when no binding manager exists, which makes RegisterAdornmentForView return
        /// null without creating a view adornment.
        /// </summary>
        protected virtual IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
            BindingManager manager = CodeRush.Adornments.BindingManager;
            if (manager == null) return null;
            return manager.CreateDocPointBinding(view, start, end);
        }
        protected virtual void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view) { }
        protected virtual void OnAddedToHolder(DocumentAdornmentsHolder holder) { }
        /// <summary>
        /// Each point is disposed only if it is not already disposed or disposing; otherwise the
        /// field is left as is, so Start and End may still return it.
        /// </summary>
        protected virtual void OnRemovedFromHolder(DocumentAdornmentsHolder holder) {
            if (_Start != null) {
                if (!_Start.IsDisposed && !_Start.IsDisposing) {
                    _Start.Dispose();
                    _Start = null;
                }
            }
            if (_End != null) {
                if (!_End.IsDisposed && !_End.IsDisposing) {
                    _End.Dispose();
                    _End = null;
                }
            }
        }
        #region Properties
        /// <summary>
        /// If any view adornment is registered, the first one's value is returned and the
        /// dictionary is not read. The dictionary answers only when no view is registered, and an
        /// unknown name yields null.
        /// </summary>
        protected object GetValue(string propertyName) {
            object value;
            foreach (TextViewAdornment adornment in Adornments)
                return adornment.GetValue(propertyName);
            if (_KeyValues.TryGetValue(propertyName, out value))
                return value;
            return null;
        }
        /// <summary>
        /// Writes to the dictionary first, so TransferProperties hands the value to views
        /// registered later.
        /// </summary>
        protected void SetValue(string propertyName, object value) {
            if (_KeyValues.ContainsKey(propertyName))
                _KeyValues[propertyName] = value;
            else
                _KeyValues.Add(propertyName, value);
            foreach (TextViewAdornment adornment in Adornments)
                adornment.SetValue(propertyName, value);
        }
        #endregion
        #region Internal Methods
        internal void HandleAddedToHolder(DocumentAdornmentsHolder holder){
            OnAddedToHolder(holder);
        }
        internal void HandleRemovedFromHolder(DocumentAdornmentsHolder holder){
            OnRemovedFromHolder(holder);
        }
        internal void UnregisterViewAdornment(TextViewAdornment adornment) {
            if (adornment == null) return;
            _Adornments.Remove(adornment);
        }
        bool ViewIsValid(TextView view) {
            return view != null && !view.IsDisposing && !view.IsDisposed;
        }
        /// <summary>
        /// The steps run in order: reject a null or disposing view, create the binding, create the
        /// view adornment, copy properties, store it, call the hook, then reserve space if either
        /// this or the view adornment asks for it. Any null step returns null and nothing is
        /// stored.
        /// </summary>
        internal TextViewAdornment RegisterAdornmentForView(TextView view) {
            if (!ViewIsValid(view))
                return null;
            var binding = CreateBinding(view, Start, End);
            if (binding == null)
                return null;
            var viewAdornment = NewAdornment(Feature, binding);
            if (viewAdornment == null)
                return null;
            TransferProperties(viewAdornment);
            _Adornments.Add(viewAdornment);
            OnRegisterAdornmentForView(viewAdornment, view);
            if (this.ReserveSpace || viewAdornment.ReserveSpace)
                view.ReserveSpace(binding, viewAdornment);
            return viewAdornment;
        }
        public override void OnRemoveVisual() {
            base.OnRemoveVisual();
            if (_Adornments == null) return;
            foreach(TextViewAdornment adornment in _Adornments){
                adornment.OnRemoveVisual();
            }
        }
        #endregion
        #region Public Properties
        public IEnumerable<TextViewAdornment> Adornments {
            get { return _Adornments; }
        }
        public DocPoint Start {
            get { return _Start; }
        }
        public DocPoint End {
            get { return _End; }
        }
        public virtual bool ReserveSpace {
            get { return false; }
        }
        #endregion
    }
}
