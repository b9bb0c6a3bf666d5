/*
 * Colors for drawing coverage views, each also offered as a brush: covered and uncovered code,
 * hint and text foreground, and normal and selected background.
 */
using System.Windows.Media;
namespace CR_ContinuousTesting
{
    public interface IContinuousTestingFormatMap
    {
        // Colors
        Color Covered { get; }
        Color NotCovered { get; }
        Color HintForeground { get; }
        Color TextForeground { get; }
        Color Background { get; }
        Color SelectedBackground { get; }

        // Color - converted bruses
        Brush CoveredBrush { get; }
        Brush NotCoveredBrush { get; }
        Brush HintForegroundBrush { get; }
        Brush TextForegroundBrush { get; }
        Brush BackgroundBrush { get; }
        Brush SelectedBackgroundBrush { get; }
    }
}
