/*
 * A document-level adornment that paints a background behind an expression's range. It creates one
 * view adornment per text view, with a painter chosen by whether the result was evaluated. It
 * hands each view adornment its TextView when registered, and detaches their event handlers when
 * the document adornment leaves its holder.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
    class CodeBackgroundAdornment : TextDocumentAdornment
    {
        private readonly IExpressionResult _ExpressionResult;
        private readonly ExpressionTreeNodeState _State;

        public CodeBackgroundAdornment(IExpressionValueLocation expressionLocation, IExpressionResult expressionResult, ExpressionTreeNodeState state)
            : base("Debug Visualizer", expressionLocation.Range)
        {
            _ExpressionResult = expressionResult;
            _State = state;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame)
        {
            if (_ExpressionResult.IsEvaluated)
            {
                return new CodeBackgroundViewAdornment(feature, frame, new EvaluatedCodeBackgroundPainter(), _State);
            }

            return new CodeBackgroundViewAdornment(feature, frame, new UnevaluatedCodeBackgroundPainter(), _State);
        }

        /// <summary>
        /// The cast holds because NewAdornment only ever creates CodeBackgroundViewAdornment;
        /// Render draws nothing until View is set here.
        /// </summary>
        protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view)
        {
            base.OnRegisterAdornmentForView(adornment, view);

            ((CodeBackgroundViewAdornment)adornment).View = view;
        }

        /// <summary>
        /// Unsubscribes each view adornment's state and options handlers before the base removal
        /// runs.
        /// </summary>
        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder)
        {
            foreach (CodeBackgroundViewAdornment adornment in Adornments)
            {
                adornment.UnregisterEvents();
            }

            base.OnRemovedFromHolder(holder);
        }
    }
}
