/*
 * Draws a horizontal line below the start of an expression, lowered by its level's vertical
 * offset. The line's colour and thickness come from a painter that is configured from the colour
 * options, the node state, and whether the result was evaluated or threw. These inputs are read in
 * the constructor and again only when the painting options change; this adornment does not listen
 * for mouse-over changes. The subscription to option changes lasts from OnAddedToHolder until
 * CleanUp.
 */
#region Using Directives
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Linq;
#endregion

namespace CR_DebuggerVisualizer {
  internal class ExpressionLineViewAdornment : VisualObjectAdornment {
    private const string TopLineColorPropertyName = "TopLineColor";
    private const string TopLineThicknessPropertyName = "TopLineThickness";
    private readonly ExpressionTreeNodeState _State;
    private readonly IExpressionResult _Result;
    private readonly ValueAdornmentRect _Location;

    private ExpressionLinePainter _Painter;

    public ExpressionLineViewAdornment(string feature, IElementFrame frame, ValueAdornmentRect location, ExpressionTreeNodeState state, IExpressionResult result)
      : base(feature, frame) {

      _State = state;
      _Result = result;
      _Location = location;

      _Painter = new ExpressionLinePainter();
      // The evaluated and threw flags are read at this moment, so a later change to the result is
      // picked up only on the next options reload.
      _Painter.ReloadColors(Options.ColorOptions.Current, state, _Result.IsEvaluated, _Result.EvaluationThrewException);

      RegisterProperties();
    }

    private void RegisterProperties() {
      RegisterProperty(TopLineColorPropertyName, _Painter.TopLineColorProperty);
      RegisterProperty(TopLineThicknessPropertyName, _Painter.TopLineThicknessProperty);
    }

    private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
      if (ea.OptionsPages.Contains(typeof(Options.OptDebuggerVisualizerPainting))) {
        // This re-reads the result's flags along with the new options.
        _Painter.ReloadColors(Options.ColorOptions.Current, _State, _Result.IsEvaluated, _Result.EvaluationThrewException);
      }
    }

    public override void Render(IDrawingSurface context, ElementFrameGeometry geometry) {
      // The line starts at the start rect's bottom-left, moved down by the level offset. For
      // example, a bottom-left of (10,36) with an offset of 4 gives (10,40).
      Point startPoint = geometry.StartRect.BottomLeft.Offset(0, _Location.LevelVerticalOffset);
      // Only the x coordinate changes, so the line is horizontal. An end left of 110 and a start
      // left of 10 give an end point of (110,40).
      Point endPoint = startPoint.Offset(geometry.EndRect.Left - geometry.StartRect.Left, 0);

      _Painter.DrawTopLine(context, startPoint, endPoint);
    }

    protected override void OnAddedToHolder(AdornmentsHolder holder) {
      EventNexus.OptionsChanged += EventNexus_OptionsChanged;
      base.OnAddedToHolder(holder);
    }

    protected override void OnRemovedFromHolder(AdornmentsHolder holder) {
      CleanUp();
      base.OnRemovedFromHolder(holder);
    }

    /// <summary>
    /// This is public so the subscription can be dropped outside the holder lifecycle as well.
    /// </summary>
    public void CleanUp() {
      EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
    }
  }
}
