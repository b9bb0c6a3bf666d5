/*
 * Contract for items drawn below text, extending IAnimationAware with layout flags and the
 * rectangles the item occupies.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
	interface IBelowText : IAnimationAware
	{
		bool ShowOnTransformedLine { get; }
		bool ArrangeHorizontally { get; }
		bool NeedsAdditionalBottomGap { get; }
		AdornmentRect[] Locations { get; }
	}
}
