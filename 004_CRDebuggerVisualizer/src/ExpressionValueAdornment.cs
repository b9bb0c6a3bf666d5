/*
 * Document-level adornment for one expression value. The constructor joins the formatted parts
 * into a display string, and NewAdornment picks the view adornment that matches the evaluation
 * outcome. Each view adornment is given its view on registration and cleaned up on removal. The
 * other members expose the location, focus and result flags through the value, focusable,
 * conclusive-boolean and line-transformation interfaces, and Location.CreateBinding decides where
 * the adornment sits in each view.
 */
namespace CR_DebuggerVisualizer {
    using System;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    class ExpressionValueAdornment: TextDocumentAdornment, IValueAdornment, IFocusableAdornment, IConclusiveBooleanAdornment, IRequireLineTransformation {
        readonly IExpressionResult _ExpressionResult;
        readonly ExpressionTreeNodeState _State;
        /// <summary>
        /// Kept as separate parts so they can be handed, with their formatting, to the evaluated
        /// view adornment and re-joined by Value.
        /// </summary>
        readonly IEnumerable<FormattedString> _FormattedValue;
        /// <summary>
        /// Joined once in the constructor and used only by the IsMeaningfulValue check.
        /// </summary>
        readonly string _DisplayValue;
        readonly ValueAdornmentRect _Location;
        bool _IsConclusiveBoolean;

        public ExpressionValueAdornment(IExpressionResult expressionResult, ValueAdornmentRect location, ExpressionTreeNodeState state, IEnumerable<FormattedString> formattedValue, bool isConclusiveBoolean)
            : base("Debug Visualizer", location.Range) {

            _Location = location;
            _ExpressionResult = expressionResult;
            _State = state;
            _FormattedValue = formattedValue;
            _DisplayValue = String.Empty;
            // Concatenates each part's Value in order; for the parts "List" and " (3)" the display
            // value is "List (3)".
            foreach(FormattedString f in formattedValue) {
                _DisplayValue += f.Value;
            }
            _IsConclusiveBoolean = isConclusiveBoolean;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
            ExpressionValueViewAdornment adornment;
            // The exception check comes first, so a result that threw is shown as an exception
            // even if it is also marked evaluated. A result that is neither gets the refresh view,
            // which evaluates on a left click.
            if(_ExpressionResult.EvaluationThrewException)
                adornment = new ExceptionThrownValueViewAdornment(feature, frame, Location, _ExpressionResult, _State);
            else if(_ExpressionResult.IsEvaluated)
                adornment = new EvaluatedExpressionValueViewAdornment(feature, frame, Location, _ExpressionResult, _FormattedValue, _State);
            else
                adornment = new RefreshExpressionValueViewAdornment(feature, frame, Location, _State);
            return adornment;
        }
        protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, DevExpress.CodeRush.Core.TextView view) {
            // Base registration runs first and the view is then stored; the cast matches the
            // ExpressionValueViewAdornment type that NewAdornment returns.
            base.OnRegisterAdornmentForView(adornment, view);
            ((ExpressionValueViewAdornment)adornment).View = view;
        }
        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder) {
            // Every view adornment is cleaned up before the base class handles the removal.
            foreach(ExpressionValueViewAdornment adornment in Adornments)
                adornment.CleanUp();
            base.OnRemovedFromHolder(holder);
        }

        #region IValueAdornment Members
        public ValueAdornmentRect Location { get { return _Location; } }
        /// <summary>
        /// Explicit implementation so that the line-transformation interface gets the same
        /// location, typed as the base AdornmentRect.
        /// </summary>
        AdornmentRect IRequireLineTransformation.Location { get { return _Location; } }
        #endregion

        #region IRequireLineTransformation Members

        public bool ShowOnTransformedLine {
            get { return true; }
        }

        public bool ArrangeHorizontally {
            // Unlike the expression-line adornment, values ask to be arranged horizontally on a
            // transformed line.
            get { return true; }
        }

        public bool NeedsAdditionalBottomGap {
            // Delegated to the location, so whether extra space is asked for below depends on
            // where this value is placed.
            get { return Location.NeedsAdditionalBottomGap; }
        }

        #endregion

        #region IRequireLineTransformation Members


        public int Level {
            get { return this.Location.Level; }
        }

        #endregion

        #region IExpressionValueAdornment Members


        public SourceRange Range {
            get { return Location.Range; }
        }

        public bool IsConclusive {
            get { return _IsConclusiveBoolean; }
        }

        public bool IsEvaluated {
            get { return _ExpressionResult.IsEvaluated; }
        }

        public bool EvaluationThrewException {
            get { return _ExpressionResult.EvaluationThrewException; }
        }

        public bool IsModified {
            get { return _ExpressionResult.IsModified; }
        }

        public string Value {
            // Recomputed on every read by the same concatenation the constructor uses for the
            // display string.
            get {
                string result = String.Empty;
                foreach(FormattedString f in _FormattedValue) {
                    result += f.Value;
                }
                return result;
            }
        }

        public SourceRange ReferencedVariableRange {
            get {
                // Only results that reference a variable report that variable's declaration range;
                // all others return an empty range.
                if(!_ExpressionResult.ReferencesVariable)
                    return SourceRange.Empty;
                return Location.VariableDeclarationRange;
            }
        }

        public bool IsMeaningfulValue {
            // The result object judges meaningfulness from the joined display text computed in the
            // constructor.
            get { return _ExpressionResult.IsMeaningful(_DisplayValue); }
        }
        #endregion

        #region IFocusableAdornment Members

        public ExpressionTreeNodeFocus Focus {
            get { return _State.Focus; }
        }

        #endregion

        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
            // The start and end points are ignored; the location alone builds the frame for the
            // given view.
            return Location.CreateBinding(view);
        }
    }
}
