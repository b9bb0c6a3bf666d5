/*
 * Highlights a source range with a brush-stroke adornment in the editor preview, using
 * PreviewColors.ChangeCode unless a color is given. No GDI painter is supplied, so only the
 * adornment built in CreatePreviewAdornment shows the highlight.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;

namespace DevExpress.CodeRush.Core
{
  class BrushStrokeHighlighterPreviewItem : PreviewItem
	{
    public BrushStrokeHighlighterPreviewItem(SourceRange range)
      : this(range, PreviewColors.ChangeCode)
    { }

    public BrushStrokeHighlighterPreviewItem(SourceRange range, Color color)
      : base(DrawPreviewItems.BrushStrokeHighlighter, range, color)
    { }

		/// <summary>
		/// A null painter makes PreviewPainter's paint handler skip this item.
		/// </summary>
		internal override GdiPathPainter CreateGdiPainter(TextView textView)
    {
      return null;
    }

    /// <summary>
    /// Sets only the fill color; no outline color is passed to the adornment.
    /// </summary>
    public override ITextViewAdornment CreatePreviewAdornment()
    {
      BrushStrokeHighlighter preview = new BrushStrokeHighlighter();
			preview.FillColor = ToZenmeRixColor(Color);
      preview.Range = Range;
      return preview;
    }
	}
}
