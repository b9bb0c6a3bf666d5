using System;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.Options
{
    /// <summary>
    /// Color options for the design.
    /// Brushes and colours for every visualizer element. Parent, Active and plain variants style a
    /// node's ancestors, the focused node and all other nodes.
    /// </summary>
    public interface IColorOptions
    {
        /// <summary>
        /// Background color for exception thrown icon.
        /// </summary>
        /// <value>Color</value>
        Brush ExceptionThrownBackgroundColor { get; }

        /// <summary>
        /// Glyph color for exception thrown icon.
        /// </summary>
        /// <value>Color</value>
        Brush ExceptionThrownGlyphColor { get; }

        /// <summary>
        /// Drag line color from left of the exception throw icon to exception line.
        /// </summary>
        /// <value>Color</value>
        Brush ExceptionThrownLineColor { get; }

        /// <summary>
        /// Loop counter text color in loop visualizer.
        /// </summary>
        /// <value>Color</value>
        Color LoopCounterColor { get; }

        /// <summary>
        /// Expression visualizer code text color.
        /// </summary>
        /// <value>Color</value>
        Color ExpressionVisualizerCodeColor { get; }

        /// <summary>
        /// Expression visualizer code text background color.
        /// </summary>
        /// <value>Color</value>
        Color ExpressionVisualizerCodeBackgroundColor { get; }

        /// <summary>
        /// Repeated code color in expression visualizer.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionVisualizerRepeatedCodeColor { get; }

        /// <summary>
        /// Formatted string for expression value visualizer to show arrow between original code and the value.
        /// </summary>
        /// <value>A FormattableString</value>
        DevExpress.CodeRush.Foundation.Debugger.FormattableString ArrowFormattedString { get; }

        /// <summary>
        /// Formatted string for expression value visualizer when value is not evaluated.
        /// </summary>
        /// <value>A FormattableString</value>
        DevExpress.CodeRush.Foundation.Debugger.FormattableString QuestionMarkFormattedString { get; }

        /// <summary>
        /// Default value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        Color ExpressionValueValueTextColor { get; }
 
        /// <summary>
        /// Changed value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        Color ExpressionValueChangedValueTextColor { get; }

        /// <summary>
        /// Conclusive logic value color in expression value visualizer.
        /// </summary>
        /// <value>Color</value>
        Color ExpressionValueConclusiveValueTextColor { get; }

        /// <summary>
        /// Active expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueActiveBackgroundColor { get; }

        /// <summary>
        /// Active expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueActiveBorderColor { get; }

        /// <summary>
        /// Active expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueActiveExpressionLineColor { get; }

        /// <summary>
        /// Parent code expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueParentBackgroundColor { get; }

        /// <summary>
        /// Parent code expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueParentBorderColor { get; }

        /// <summary>
        /// Parent code expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueParentExpressionLineColor { get; }

        /// <summary>
        /// Expression value visualizer background color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueBackgroundColor { get; }

        /// <summary>
        /// Expression value visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueBorderColor { get; }

        /// <summary>
        /// Expression value visualizer line color which drags from value to expression line.
        /// </summary>
        /// <value>Color</value>
        Brush ExpressionValueExpressionLineColor { get; }

        /// <summary>
        /// Successfully evaluated expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush EvaluatedCodeBorderColor { get; }

        /// <summary>
        /// Successfully evaluated expression visualizer background color.
        /// </summary>
        /// <value>Color</value>
        Brush EvaluatedCodeBackgroundColor { get; }

        /// <summary>
        /// Refresh exception expression visualizer's arrow color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonArrowColor { get; }

        /// <summary>
        /// Refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonBackgroundColor { get; }

        /// <summary>
        /// Refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonBorderColor { get; }

        /// <summary>
        /// Refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonExpressionLineColor { get; }
 
        /// <summary>
        /// Active refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonActiveBackgroundColor { get; }

        /// <summary>
        /// Active refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonActiveBorderColor { get; }

        /// <summary>
        /// Active refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonActiveExpressionLineColor { get; }
 
        /// <summary>
        /// Parent code refresh exception expression visualizer's background color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonParentBackgroundColor { get; }

        /// <summary>
        /// Parent code refresh exception expression visualizer's border color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonParentBorderColor { get; }

        /// <summary>
        /// Parent code refresh exception expression visualizer's expression line color.
        /// </summary>
        /// <value>Color</value>
        Brush RefreshButtonParentExpressionLineColor { get; }

        /// <summary>
        /// Unsuccessfully evaluated expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush NotEvaluatedCodeBorderColor { get; }

        /// <summary>
        /// Unsuccessfully evaluated expression visualizer background color.
        /// </summary>
        /// <value>Color</value>
        Brush NotEvaluatedCodeBackgroundColor { get; }

        /// <summary>
        /// Side effect expression visualizer border color.
        /// </summary>
        /// <value>Color</value>
        Brush SideEffectCallBorderColor { get; }

        /// <summary>
        /// Node Map border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapBorder { get; }

        /// <summary>
        /// Node Map background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapBackground { get; }

        /// <summary>
        /// Node Map node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapNodeBorder { get; }

        /// <summary>
        /// Node Map node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapNodeBackground { get; }

        /// <summary>
        /// Node Map active node border.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapActiveNodeBorder { get; }

        /// <summary>
        /// Node Map active node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapActiveNodeBackground { get; }

        /// <summary>
        /// Node Map parent code node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapParentNodeBorder { get; }

        /// <summary>
        /// Node Map parent code node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapParentNodeBackground { get; }

        /// <summary>
        /// Node Map conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapConclusiveNodeBorder { get; }

        /// <summary>
        /// Node Map conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapConclusiveNodeBackground { get; }

        /// <summary>
        /// Node Map active conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapActiveConclusiveNodeBorder { get; }

        /// <summary>
        /// Node Map active conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapActiveConclusiveNodeBackground { get; }

        /// <summary>
        /// Node Map parent code conclusive node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapParentConclusiveNodeBorder { get; }

        /// <summary>
        /// Node Map parent code conclusive node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapParentConclusiveNodeBackground { get; }

        /// <summary>
        /// Node Map hidden node border color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapHiddenNodeBorder { get; }

        /// <summary>
        /// Node Map hidden node background color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapHiddenNodeBackground { get; }

        /// <summary>
        /// Node Map connection line color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapLine { get; }

        /// <summary>
        /// Node Map parent code connection line color.
        /// </summary>
        /// <value>Color</value>
        Brush NodeMapParentLine { get; }

        /// <summary>
        /// Resets all formatted strings in the options.
        /// Rebuilds the cached question mark and arrow strings after the editor font changes.
        /// </summary>
        /// <value>void</value>
        void ResetFormattedStrings(double fontSize, string fontName);
    }
}
