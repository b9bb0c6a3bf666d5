/*
 * Draws tile icons for boolean conditions at the configured image opacity, and sets Color.Zero as
 * the text color.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
  class BooleanConditionPainter : TileIconPainter {
    protected override double GetImagesOpacity(IColorOptions options) {
      return options.DebuggerVisualizerImagesOpacity;
    }

    protected override Color GetTextColor(IColorOptions options) {
      return Color.Zero;
    }
  }
}
