/*
 * Turns a request to preview an editor change into a ZenmeRix text-view adornment. Each
 * PreviewItem subclass fixes one DrawPreviewItems kind and takes a source range or a single point
 * plus colors. When CreatePreviewAdornment is called, it builds a fresh adornment of the matching
 * shape. Shorter constructors chain to longer ones, filling missing colors from PreviewColors, and
 * point-based items store the point as a zero-length range. State is set only in constructors and
 * read through getters, and every color passes through ToZenmeRixColor before it reaches an
 * adornment.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;
using ZenmeRixColor = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Holds the range, colors and draw kind of one preview marker; subclasses override
    /// CreatePreviewAdornment to produce the concrete shape from these values.
    /// </summary>
    public abstract class PreviewItem
    {
        private SourceRange _Range;
        private Color _Color;
        private Color _OutlineColor;
        /// <summary>
        /// Bit set of DrawPreviewItems; each subclass here passes exactly one kind, which IsSet
        /// tests against.
        /// </summary>
        private DrawPreviewItems _DrawItems;

        /// <summary>
        /// Outline defaults to Color.Empty; the underline, insert-symbol and strikethrough items
        /// use this form and never copy an outline onto their adornment.
        /// </summary>
        public PreviewItem(DrawPreviewItems drawItem, SourceRange range, Color color) : this(drawItem, range, color, Color.Empty)
        {
        }

        public PreviewItem(DrawPreviewItems drawItem, SourceRange range, Color color, Color outlineColor)
        {
            _Range = range;
            _Color = color;
            _OutlineColor = outlineColor;
            _DrawItems = drawItem;
        }

        /// <summary>
        /// Adornment objects take the ZenmeRix platform color, so every System.Drawing color goes
        /// through this conversion before it is assigned.
        /// </summary>
        protected ZenmeRixColor ToZenmeRixColor(Color color)
        {
            return ZenmeRixColor.ConvertFrom(color);
        }

        internal virtual GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        /// <summary>
        /// True only when every bit of flag is present in DrawItem, so a combined flag needs all
        /// its kinds set and a zero flag always tests true.
        /// </summary>
        public bool IsSet(DrawPreviewItems flag)
        {
            return ((_DrawItems & flag) == flag);
        }

        public virtual ITextViewAdornment CreatePreviewAdornment()
        {
            return null;
        }

        /// <summary>
        /// Start of the range; for point-based items the range starts and ends at the same point,
        /// so this is the point they were built with.
        /// </summary>
        public SourcePoint Point
        {
            get { return _Range.Start; }
        }

        public SourceRange Range
        {
            get { return _Range; }
        }

        public Color Color
        {
            get { return _Color; }
        }

        public Color OutlineColor
        {
            get { return _OutlineColor; }
        }

        public DrawPreviewItems DrawItem
        {
            get { return _DrawItems; }
        }
    }

    internal class UnderlinePreviewItem : PreviewItem
    {
        /// <summary>
        /// Default fill comes from PreviewColors.Underline.
        /// </summary>
        public UnderlinePreviewItem(SourceRange range) : this(range, PreviewColors.Underline)
        {
        }

        public UnderlinePreviewItem(SourceRange range, Color color) : base (DrawPreviewItems.Underline, range, color)
        {
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        /// <summary>
        /// Creates a new Underline on each call and copies only the fill color and range onto it.
        /// </summary>
        public override ITextViewAdornment CreatePreviewAdornment()
        {
            Underline underline = new Underline();
            underline.FillColor = ToZenmeRixColor(Color);
            underline.Range = Range;
            return underline;
        }
    }

    internal class InsertSymbolPreviewItem : PreviewItem
    {
        public InsertSymbolPreviewItem(SourcePoint point) : this(point, PreviewColors.InsertSymbol)
        {
        }

        /// <summary>
        /// The point is widened to a range whose start and end are both that point, which is what
        /// the adornment later receives.
        /// </summary>
        public InsertSymbolPreviewItem(SourcePoint point, Color color) : base(DrawPreviewItems.InsertSymbol, new SourceRange(point, point), color)
        {
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        public override ITextViewAdornment CreatePreviewAdornment()
        {
            InsertSymbol symbol = new InsertSymbol();
            symbol.FillColor = ToZenmeRixColor(Color);
            symbol.Range = Range;
            return symbol;
        }
    }

    internal class CurvedCodeArrowPreviewItem : PreviewItem
    {
        private CurvedCodeArrowDirection _Direction;
        private bool _Mirror;

        /// <summary>
        /// Omitted colors default to PreviewColors.ArrowFill and ArrowOutline, the same defaults
        /// Arrow90PreviewItem uses.
        /// </summary>
        public CurvedCodeArrowPreviewItem(SourceRange range, CurvedCodeArrowDirection direction, bool mirror) : this(range, direction, mirror, PreviewColors.ArrowFill, PreviewColors.ArrowOutline)
        {
        }

        public CurvedCodeArrowPreviewItem(SourceRange range, CurvedCodeArrowDirection direction, bool mirror, Color color) : this(range, direction, mirror, color, PreviewColors.ArrowOutline)
        {
        }

        /// <summary>
        /// Direction and mirror are kept only to be copied onto the CurvedCodeArrow together with
        /// both colors.
        /// </summary>
        public CurvedCodeArrowPreviewItem(SourceRange range, CurvedCodeArrowDirection direction, bool mirror, Color color, Color outlineColor) : base(DrawPreviewItems.CurvedCodeArrow, range, color, outlineColor)
        {
            _Direction = direction;
            _Mirror = mirror;
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        public override ITextViewAdornment CreatePreviewAdornment()
        {
            CurvedCodeArrow arrow = new CurvedCodeArrow();
            arrow.FillColor = ToZenmeRixColor(Color);
            arrow.OutlineColor = ToZenmeRixColor(OutlineColor);
            arrow.Range = Range;
            arrow.Direction = Direction;
            arrow.Mirror = Mirror;
            return arrow;
        }

        public CurvedCodeArrowDirection Direction
        {
            get { return _Direction; }
        }

        public bool Mirror
        {
            get { return _Mirror; }
        }
    }

    internal class ReverseArrowsPreviewItem : PreviewItem
    {
        /// <summary>
        /// Reverse-arrows marker at one point; missing colors come from the ReverseArrows entries
        /// of PreviewColors.
        /// </summary>
        public ReverseArrowsPreviewItem(SourcePoint point) : this(point, PreviewColors.ReverseArrowsFill, PreviewColors.ReverseArrowsOutline)
        {
        }

        public ReverseArrowsPreviewItem(SourcePoint point, Color color) : this(point, color, PreviewColors.ReverseArrowsOutline)
        {
        }

        public ReverseArrowsPreviewItem(SourcePoint point, Color color, Color outlineColor) : base(DrawPreviewItems.ReverseArrows, new SourceRange(point, point), color, outlineColor)
        {
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        public override ITextViewAdornment CreatePreviewAdornment()
        {
            ReverseArrows reverseArrows = new ReverseArrows();
            reverseArrows.FillColor = ToZenmeRixColor(Color);
            reverseArrows.OutlineColor = ToZenmeRixColor(OutlineColor);
            reverseArrows.Range = Range;
            return reverseArrows;
        }
    }

    internal class Arrow90PreviewItem : PreviewItem
    {
        public Arrow90PreviewItem(SourcePoint point) : this(point, PreviewColors.ArrowFill, PreviewColors.ArrowOutline)
        {
        }

        public Arrow90PreviewItem(SourcePoint point, Color color) : this(point, color, PreviewColors.ArrowOutline)
        {
        }

        /// <summary>
        /// Like the other point items, the position becomes a zero-length range before reaching the
        /// base class.
        /// </summary>
        public Arrow90PreviewItem(SourcePoint point, Color color, Color outlineColor) : base(DrawPreviewItems.Arrow90, new SourceRange(point, point), color, outlineColor)
        {
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        public override ITextViewAdornment CreatePreviewAdornment()
        {
            Arrow90 arrow90 = new Arrow90();
            arrow90.FillColor = ToZenmeRixColor(Color);
            arrow90.OutlineColor = ToZenmeRixColor(OutlineColor);
            arrow90.Range = Range;
            return arrow90;
        }
    }

    internal class StrikethroughPreviewItem : PreviewItem
    {
        public StrikethroughPreviewItem(SourceRange range) : this(range, PreviewColors.StrikeThrough)
        {
        }

        /// <summary>
        /// Fill defaults to PreviewColors.StrikeThrough; no outline is passed, so the base stores
        /// Color.Empty.
        /// </summary>
        public StrikethroughPreviewItem(SourceRange range, Color color) : base(DrawPreviewItems.StrikeThrough, range, color)
        {
        }

        internal override GdiPathPainter CreateGdiPainter(TextView textView)
        {
            return null;
        }

        public override ITextViewAdornment CreatePreviewAdornment()
        {
            // Each call builds a separate StrikeThrough carrying fill color and range.
            StrikeThrough strikeThrough = new StrikeThrough();
            strikeThrough.FillColor = ToZenmeRixColor(Color);
            strikeThrough.Range = Range;
            return strikeThrough;
        }
    }
}
