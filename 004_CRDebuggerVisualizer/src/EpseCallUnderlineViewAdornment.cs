/*
 * Draws an underline beneath a span of code, using a painter that this adornment creates and owns.
 * The painter's colours come from the current colour options and the shared node state; they are
 * loaded in the constructor and exposed as named colour and opacity properties. While the
 * adornment is in a holder, mouse-over changes and painting option changes trigger a reload.
 * Render places the line at the bottom of the span's last text line, from the start rect's left
 * edge to the end rect's right edge.
 */
#region Using Directives
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Linq;
#endregion

namespace CR_DebuggerVisualizer {
  internal class EpseCallUnderlineViewAdornment : VisualObjectAdornment {
    private const string EpseCallColorPropertyName = "EpseCallColor";
    private const string EpseCallOpacityPropertyName = "EpseCallOpacity";

    ExpressionTreeNodeState _State;

    internal TextView View { get; set; }

    protected ExpressionTreeNodeFocus Focus { get { return _State.Focus; } }

    public bool MouseOver { get { return _State.MouseOver; } }

    EpseCallPainter _Painter;

    public EpseCallUnderlineViewAdornment(string feature, IElementFrame frame, ExpressionTreeNodeState state)
      : base(feature, frame) {

      _State = state;
      _Painter = new EpseCallPainter();
      // The colours must be loaded before RegisterProperties so the registered properties belong
      // to a painter that is already configured; later reloads come only from the event handlers.
      _Painter.ReloadColors(Options.ColorOptions.Current, _State);

      RegisterProperties();
    }

    private void State_Changed(object sender, EventArgs e) {
      _Painter.ReloadColors(Options.ColorOptions.Current, _State);
    }

    private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
      // The reload runs only when the painting options page is among the changed pages.
      if (ea.OptionsPages.Contains(typeof(Options.OptDebuggerVisualizerPainting))) {
        _Painter.ReloadColors(Options.ColorOptions.Current, _State);
      }
    }

    private void RegisterProperties() {
      RegisterProperty(EpseCallColorPropertyName, _Painter.EpseCallColorProperty);
      RegisterProperty(EpseCallOpacityPropertyName, _Painter.EpseCallOpacityProperty);
    }

    public override void Render(IDrawingSurface context, ElementFrameGeometry geometry) {
      // Without a view there is no line height to place the underline, so rendering is skipped.
      if (View == null) { return; }

      var lineHeight = View.TextLineHeight;

      var startRect = geometry.StartRect;
      var endRect = geometry.EndRect;

      // The offset is the distance from the top of the start rect to the bottom of the end's text
      // line. For example, a start top of 20, an end top of 50 and a line height of 16 give 46.
      double verticalOffset = endRect.TopLeft.Y + lineHeight - startRect.TopLeft.Y;

      // Shifting the start rect's top-left down by that offset puts the start point at the bottom
      // of the last line. Continuing the example, (10,20) becomes (10,66).
      var startPoint = startRect.TopLeft.Offset(0, verticalOffset);
      // The end point sits at the end rect's right edge, on the same baseline as the start point.
      var endPoint = endRect.TopRight.Offset(0, lineHeight);

      _Painter.DrawEpseUnderline(context, startPoint, endPoint);
    }

    protected override void OnAddedToHolder(AdornmentsHolder holder) {
      // This subscription must be undone by UnregisterEvents, which OnRemovedFromHolder calls.
      _State.MouseOverChanged += State_Changed;
      EventNexus.OptionsChanged += EventNexus_OptionsChanged;
      base.OnAddedToHolder(holder);
    }

    protected override void OnRemovedFromHolder(AdornmentsHolder holder) {
      UnregisterEvents();
      base.OnRemovedFromHolder(holder);
    }

    public void UnregisterEvents() {
      _State.MouseOverChanged -= State_Changed;
      EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
    }
  }
}
