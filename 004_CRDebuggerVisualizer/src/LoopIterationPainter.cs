/*
 * Draws loop-iteration tile icons at the configured image opacity, with the loop counter color
 * from the options used for text.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer {
  class LoopIterationPainter: TileIconPainter {
    protected override double GetImagesOpacity(IColorOptions options) {
      return options.DebuggerVisualizerImagesOpacity;
    }

    protected override Color GetTextColor(IColorOptions options) {
      return options.DebuggerVisualizerLoopCounterColor;
    }
  }
}
