/*
 * Lists preview drawing items as bit flags, which can be combined; StrikeThrough with Underline is
 * 9, and Everything sets all eight bits, giving 255.
 */
using System;

namespace DevExpress.CodeRush.Core {
	#region DrawPreviewItems Enumeration
	[Flags]
	public enum DrawPreviewItems {
		StrikeThrough = 1,
		InsertSymbol = 2,
		BrushStrokeHighlighter = 4,
		Underline = 8,
		Arrow90 = 16,
		Arrow180 = 32,
		CurvedCodeArrow = 64,
		ReverseArrows = 128,
		Everything = StrikeThrough | InsertSymbol | BrushStrokeHighlighter | Underline | Arrow90 | Arrow180 | CurvedCodeArrow | ReverseArrows
	}
	#endregion
}
