/*
 * Marks a single source point with a 180-degree arrow adornment in the editor preview. Each
 * constructor stores the arrow type and a zero-length range at the point, leaving out colors to
 * fall back to PreviewColors.ArrowFill and ArrowOutline. The arrow is drawn only through the
 * adornment built in CreatePreviewAdornment, because the GDI painter is null.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;

namespace DevExpress.CodeRush.Core
{
  class Arrow180PreviewItem : PreviewItem
	{
    /// <summary>
    /// Leaving out both colors uses the arrow fill and outline defaults.
    /// </summary>
    public Arrow180PreviewItem(SourcePoint point)
      : this(point, PreviewColors.ArrowFill, PreviewColors.ArrowOutline)
    { }

    public Arrow180PreviewItem(SourcePoint point, Color color)
      : this(point, color, PreviewColors.ArrowOutline)
    { }

    public Arrow180PreviewItem(SourcePoint point, Color color, Color outlineColor)
			: base(DrawPreviewItems.Arrow180, new SourceRange(point, point), color, outlineColor)
    { }

		/// <summary>
		/// Returning null makes PreviewPainter's foreground paint handler skip this item, so
		/// nothing is drawn through GDI.
		/// </summary>
		internal override GdiPathPainter CreateGdiPainter(TextView textView)
    {
      return null;
    }

    /// <summary>
    /// Builds a new adornment on each call, passing the stored fill and outline colors through
    /// ToZenmeRixColor and copying the item's range.
    /// </summary>
    public override ITextViewAdornment CreatePreviewAdornment()
    {
      Arrow180 preview = new Arrow180();
			preview.FillColor = ToZenmeRixColor(Color);
			preview.OutlineColor = ToZenmeRixColor(OutlineColor);
      preview.Range = Range;
      return preview;
    }
	}
}
