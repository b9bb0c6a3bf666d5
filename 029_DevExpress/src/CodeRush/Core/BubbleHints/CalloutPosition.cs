/*
 * Eight callout positions, edge then end, listed clockwise from top-left.
 */
namespace DevExpress.CodeRush.Core.BubbleHints {
  public enum CalloutPosition {
		TopLeft,
		TopRight,
		RightTop,
		RightBottom,
		BottomRight,
		BottomLeft,
		LeftBottom,
		LeftTop
	}
}
