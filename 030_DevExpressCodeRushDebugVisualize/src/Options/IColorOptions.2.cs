using DevExpress.CodeRush.Foundation.Debugger;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.Options
{
	/// <summary>
	/// Brushes and colours for every visualizer element. Parent, Active and plain variants style a
	/// node's ancestors, the focused node and all other nodes.
	/// </summary>
	public interface IColorOptions
	{
		/// <summary>
		/// Rebuilds the cached question mark and arrow strings after the editor font changes.
		/// </summary>
		void ResetFormattedStrings(double fontSize, string fontName);
		FormattableString QuestionMarkFormattedString { get; }
		FormattableString ArrowFormattedString { get; }
		Brush NodeMapParentLine { get; }
		Brush NodeMapLine { get; }
		Brush NodeMapHiddenNodeBackground { get; }
		Brush NodeMapHiddenNodeBorder { get; }
		Brush NodeMapParentNodeBackground { get; }
		Brush NodeMapParentNodeBorder { get; }
		Brush NodeMapActiveNodeBackground { get; }
		Brush NodeMapActiveNodeBorder { get; }
		Brush NodeMapNodeBackground { get; }
		Brush NodeMapNodeBorder { get; }
		Brush NodeMapConclusiveNodeBackground { get; }
		Brush NodeMapConclusiveNodeBorder { get; }
		Brush NodeMapParentConclusiveNodeBackground { get; }
		Brush NodeMapParentConclusiveNodeBorder { get; }
		Brush NodeMapActiveConclusiveNodeBackground { get; }
		Brush NodeMapActiveConclusiveNodeBorder { get; }
		Brush NodeMapBorder { get; }
		Brush NodeMapBackground { get; }
		Brush ExceptionThrownLineColor { get; }
		Brush ExceptionThrownBackgroundColor { get; }
		Brush ExceptionThrownGlyphColor { get; }
		Brush SideEffectCallBorderColor { get; }
		Brush NotEvaluatedCodeBorderColor { get; }
		Brush NotEvaluatedCodeBackgroundColor { get; }
		Brush RefreshButtonParentExpressionLineColor { get; }
		Brush RefreshButtonParentBackgroundColor { get; }
		Brush RefreshButtonParentBorderColor { get; }
		Brush RefreshButtonActiveExpressionLineColor { get; }
		Brush RefreshButtonActiveBackgroundColor { get; }
		Brush RefreshButtonActiveBorderColor { get; }
		Brush RefreshButtonExpressionLineColor { get; }
		Brush RefreshButtonBackgroundColor { get; }
		Brush RefreshButtonBorderColor { get; }
		Brush RefreshButtonArrowColor { get; }
		Brush EvaluatedCodeBorderColor { get; }
		Brush EvaluatedCodeBackgroundColor { get; }
		Brush ExpressionValueParentExpressionLineColor { get; }
		Brush ExpressionValueParentBackgroundColor { get; }
		Brush ExpressionValueParentBorderColor { get; }
		Brush ExpressionValueActiveExpressionLineColor { get; }
		Brush ExpressionValueActiveBackgroundColor { get; }
		Brush ExpressionValueActiveBorderColor { get; }
		Brush ExpressionValueExpressionLineColor { get; }
		Brush ExpressionValueBackgroundColor { get; }
		Brush ExpressionValueBorderColor { get; }
		Color ExpressionValueChangedValueTextColor { get; }
		Color ExpressionValueConclusiveValueTextColor { get; }
		Color ExpressionValueValueTextColor { get; }
		Brush ExpressionVisualizerRepeatedCodeColor { get; }
		Color ExpressionVisualizerCodeColor { get; }
		Color ExpressionVisualizerCodeBackgroundColor { get; }
		Color LoopCounterColor { get; }
	}
}
