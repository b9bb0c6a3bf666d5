/*
 * Declares read-only display options: ready-made formatted text pieces and a font for shown
 * values, a line-height setting, absolute font name and size, a color settings object, and many
 * individual colors. Node-map colors use System.Drawing.Color, while the rest use the ZenmeRix
 * Color, and most of those are paired with a double opacity property, so drawing one element takes
 * both values. The interface holds no state and imposes no call order; implementers decide where
 * each value comes from.
 */
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer.Options
{
    /// <summary>
    /// Every member is get-only, so consumers cannot change options through this interface; a
    /// writable subset with some of the same names appears on IColorOptionsPageModel.
    /// </summary>
    internal interface IColorOptions
    {
        /// <summary>
        /// The question mark and the arrow come as whole FormattedString objects rather than as
        /// color and opacity pairs, so their styling is set entirely by the implementer.
        /// </summary>
        FormattedString QuestionMarkFormattedString { get; }
        FormattedString ArrowFormattedString { get; }
        FormattedStringFont ExpressionValueFont { get; }
        /// <summary>
        /// An int with no stated unit or range; the page model exposes the same name, also
        /// read-only.
        /// </summary>
        int LineTransformationLevelHeight { get; }
        /// <summary>
        /// Font name and size here are absolute values, a string and a float; the page model
        /// instead holds an int relative size and a flag for using the VS font, and these
        /// interfaces define no mapping between the two forms.
        /// </summary>
        string ExpressionValueValueFontName { get; }
        float ExpressionValueValueFontSize { get; }

        /// <summary>
        /// Returns the same DebugVisualizerColorSettings type as the page model, so one settings
        /// object can back both views.
        /// </summary>
        DebugVisualizerColorSettings Colors { get; }
        /// <summary>
        /// Node-map colors are System.Drawing.Color, unlike the ZenmeRix Color used below; they are
        /// attributed for CA1065 because the getter may throw while converting.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapParentLine { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapLine { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapHiddenNodeBackground { get; }
        /// <summary>
        /// Node-map colors come as Background and Border pairs for seven node states: hidden,
        /// parent, active, plain, conclusive, parent conclusive and active conclusive.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapHiddenNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapParentNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapParentNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapActiveNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapActiveNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapConclusiveNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapConclusiveNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapParentConclusiveNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapParentConclusiveNodeBorder { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapActiveConclusiveNodeBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapActiveConclusiveNodeBorder { get; }
        /// <summary>
        /// These two apply to the map as a whole rather than to any node state.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapBackground { get; }
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        System.Drawing.Color NodeMapBorder { get; }
        /// <summary>
        /// From here colors use the ZenmeRix platform Color type; each is paired with a double
        /// opacity, expected in the 0 to 1 range, applied when drawing.
        /// </summary>
        Color ExceptionThrownLineColor { get; }
        /// <summary>
        /// The three ExceptionThrown colors have no opacity partner, unlike most ZenmeRix colors
        /// that follow.
        /// </summary>
        Color ExceptionThrownBackgroundColor { get; }
        Color ExceptionThrownGlyphColor { get; }
        /// <summary>
        /// EpseCallBorder has only a border pair and no background pair.
        /// </summary>
        double EpseCallBorderOpacity { get; }
        Color EpseCallBorderColor { get; }
        /// <summary>
        /// Not-evaluated code, like evaluated code further down, gets one border pair and one
        /// background pair.
        /// </summary>
        double NotEvaluatedCodeBorderOpacity { get; }
        Color NotEvaluatedCodeBorderColor { get; }
        double NotEvaluatedCodeBackgroundOpacity { get; }
        Color NotEvaluatedCodeBackgroundColor { get; }
        /// <summary>
        /// Refresh button properties follow one scheme: an arrow pair, then for each of the parent,
        /// active and plain states an expression line, background and border pair, listed in mixed
        /// order with each opacity before its color.
        /// </summary>
        double RefreshButtonArrowOpacity { get; }
        Color RefreshButtonArrowColor { get; }
        double RefreshButtonParentExpressionLineOpacity { get; }
        Color RefreshButtonParentExpressionLineColor { get; }
        double RefreshButtonParentBackgroundOpacity { get; }
        Color RefreshButtonParentBackgroundColor { get; }
        double RefreshButtonParentBorderOpacity { get; }
        Color RefreshButtonParentBorderColor { get; }
        double RefreshButtonActiveBackgroundOpacity { get; }
        Color RefreshButtonActiveBackgroundColor { get; }
        double RefreshButtonBackgroundOpacity { get; }
        Color RefreshButtonBackgroundColor { get; }
        double RefreshButtonActiveExpressionLineOpacity { get; }
        Color RefreshButtonActiveExpressionLineColor { get; }
        double RefreshButtonActiveBorderOpacity { get; }
        Color RefreshButtonActiveBorderColor { get; }
        double RefreshButtonExpressionLineOpacity { get; }
        Color RefreshButtonExpressionLineColor { get; }
        double RefreshButtonBorderOpacity { get; }
        Color RefreshButtonBorderColor { get; }
        double EvaluatedCodeBorderOpacity { get; }
        Color EvaluatedCodeBorderColor { get; }
        double EvaluatedCodeBackgroundOpacity { get; }
        Color EvaluatedCodeBackgroundColor { get; }
        /// <summary>
        /// Expression value properties repeat the refresh button scheme for the parent, active and
        /// plain states, without the arrow.
        /// </summary>
        double ExpressionValueParentExpressionLineOpacity { get; }
        Color ExpressionValueParentExpressionLineColor { get; }
        double ExpressionValueParentBackgroundOpacity { get; }
        Color ExpressionValueParentBackgroundColor { get; }
        double ExpressionValueParentBorderOpacity { get; }
        Color ExpressionValueParentBorderColor { get; }
        double ExpressionValueActiveBackgroundOpacity { get; }
        Color ExpressionValueActiveBackgroundColor { get; }
        double ExpressionValueBackgroundOpacity { get; }
        Color ExpressionValueBackgroundColor { get; }
        double ExpressionValueActiveExpressionLineOpacity { get; }
        Color ExpressionValueActiveExpressionLineColor { get; }
        /// <summary>
        /// Here the color comes before its opacity, the reverse of its neighbors; interface members
        /// are matched by name, so the order has no effect.
        /// </summary>
        Color ExpressionValueActiveBorderColor { get; }
        double ExpressionValueActiveBorderOpacity { get; }
        double ExpressionValueExpressionLineOpacity { get; }
        Color ExpressionValueExpressionLineColor { get; }
        double ExpressionValueBorderOpacity { get; }
        Color ExpressionValueBorderColor { get; }
        /// <summary>
        /// Value text has three color and opacity pairs: changed, conclusive and plain.
        /// </summary>
        double ExpressionValueChangedValueTextOpacity { get; }
        Color ExpressionValueChangedValueTextColor { get; }
        double ExpressionValueConclusiveValueTextOpacity { get; }
        Color ExpressionValueConclusiveValueTextColor { get; }
        double ExpressionValueValueTextOpacity { get; }
        Color ExpressionValueValueTextColor { get; }
        /// <summary>
        /// Visualizer code pairs cover repeated code, code text and code background.
        /// </summary>
        double ExpressionVisualizerRepeatedCodeOpacity { get; }
        Color ExpressionVisualizerRepeatedCodeColor { get; }
        double ExpressionVisualizerCodeOpacity { get; }
        Color ExpressionVisualizerCodeColor { get; }
        double ExpressionVisualizerCodeBackgroundOpacity { get; }
        Color ExpressionVisualizerCodeBackgroundColor { get; }
        /// <summary>
        /// The loop counter color has no opacity, and the images opacity has no color; the images
        /// opacity also appears, settable, on the page model.
        /// </summary>
        Color DebuggerVisualizerLoopCounterColor { get; }
        double DebuggerVisualizerImagesOpacity { get; }
    }
}
