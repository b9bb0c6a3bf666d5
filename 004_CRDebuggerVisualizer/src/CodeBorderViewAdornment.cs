/*
 * Draws a rectangle around a span of code, using a painter whose colours are computed from the
 * current colour options and the shared node state. The constructor loads the colours once and
 * registers the painter's colour and opacity properties under fixed names. While the adornment
 * sits in a holder, it listens for mouse-over changes on the state and for option changes, and
 * either one makes the painter reload its colours. Render builds the rectangle from the frame
 * geometry and the view's line height, then hands it to the painter.
 */
#region Using Directives
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Linq;
#endregion

namespace CR_DebuggerVisualizer {
  internal class CodeBorderViewAdornment : VisualObjectAdornment {
    private const string CodeBorderColorPropertyName = "CodeBorderColor";
    private const string CodeBorderOpacityPropertyName = "CodeBorderOpacity";

    ExpressionTreeNodeState _State;

    internal TextView View { get; set; }

    protected ExpressionTreeNodeFocus Focus { get { return _State.Focus; } }

    public bool MouseOver { get { return _State.MouseOver; } }

    BaseCodeBorderPainter _Painter;

    public CodeBorderViewAdornment(string feature, IElementFrame frame, BaseCodeBorderPainter painter, ExpressionTreeNodeState state)
      : base(feature, frame) {

      _State = state;
      _Painter = painter;
      // Colours are loaded once here; after this, they are reloaded only through the handlers that
      // OnAddedToHolder subscribes.
      _Painter.ReloadColors(Options.ColorOptions.Current, _State);

      RegisterProperties();
    }

    private void _State_Changed(object sender, EventArgs e) {
      _Painter.ReloadColors(Options.ColorOptions.Current, _State);
    }

    private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
      // Option changes that do not include the painting options page are ignored, so unrelated
      // settings never cause a reload.
      if (ea.OptionsPages.Contains(typeof(Options.OptDebuggerVisualizerPainting))) {
        _Painter.ReloadColors(Options.ColorOptions.Current, _State);
      }
    }

    private void RegisterProperties() {
      RegisterProperty(CodeBorderColorPropertyName, _Painter.CodeBorderColorProperty);
      RegisterProperty(CodeBorderOpacityPropertyName, _Painter.CodeBorderInsideOpacityProperty);
    }

    public override void Render(IDrawingSurface context, ElementFrameGeometry geometry) {
      // Nothing is drawn while View is null, because the line height comes from it.
      if (View == null) { return; }

      var lineHeight = View.TextLineHeight;

      var startRect = geometry.StartRect;
      var endRect = geometry.EndRect;

      // The width runs from the start rect's left edge to the end rect's left edge, and the height
      // runs from the start's top to the bottom of the end's line. For example, a start top-left
      // of (10,20), an end left of 110, an end top of 50 and a line height of 16 give a size of
      // 100 by 46.
      var borderRect = new Rect(startRect.TopLeft, new Size(endRect.Left - startRect.Left, endRect.TopLeft.Y + lineHeight - startRect.TopLeft.Y));

      _Painter.DrawCodeBorder(context, borderRect);
    }

    protected override void OnAddedToHolder(AdornmentsHolder holder) {
      // These subscriptions are paired with UnregisterEvents in OnRemovedFromHolder; adding the
      // adornment again without removing it first would subscribe each handler twice.
      _State.MouseOverChanged += _State_Changed;
      EventNexus.OptionsChanged += EventNexus_OptionsChanged;
      base.OnAddedToHolder(holder);
    }

    protected override void OnRemovedFromHolder(AdornmentsHolder holder) {
      UnregisterEvents();
      base.OnRemovedFromHolder(holder);
    }

    /// <summary>
    /// This is public so callers can detach the handlers directly; removing a delegate that is not
    /// subscribed is a no-op in .NET, so calling this twice does no harm.
    /// </summary>
    public void UnregisterEvents() {
      _State.MouseOverChanged -= _State_Changed;
      EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
    }
  }
}
