/*
 * Document adornments here store positions and styling. When CreateTextViewAdornment is called for
 * a text view, they bind those positions to the view and pass the binding, with the stored values,
 * to NewAdornment, which builds the drawn adornment. The DocPoint-based classes bind through
 * CreateBinding. The SourcePoint-based block class binds through the global BindingManager
 * instead. BlockHighlighterDrawing and SelectionBars are plain settings holders that travel into
 * the block highlighter's adornment. Every result is cast with "as", so a built adornment that is
 * not an AnimatedAdornment comes back as null.
 */
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{
    public class ArrowDocAdornment : TextViewDocumentAdornment
    {
        Color _BorderColor;
        double _Angle;
        double _FillColorOpacity = 0.5;
        double _BorderColorOpacity = 0.5;
        /// <summary>
        /// Fixed arrow size: no constructor sets it, so every arrow is built with side length 12.
        /// </summary>
        double _SideLength = 12;

        public ArrowDocAdornment(DevExpress.CodeRush.Core.DocPoint startPoint, DevExpress.CodeRush.Core.DocPoint endPoint, Color fillColor, Color borderColor, double fillColorOpacity, double borderColorOpacity, double angle)
            : base("", startPoint, endPoint)
        {
            _Angle = angle;
            // The fill color goes into the inherited _Color field, replacing its SteelBlue
            // default.
            _Color = fillColor;
            _BorderColor = borderColor;
            _FillColorOpacity = fillColorOpacity;
            _BorderColorOpacity = borderColorOpacity;
        }

        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            // The argument order here must match ArrowAdornment's constructor: side length,
            // border, fill, the two opacities, then angle.
            return new ArrowAdornment(feature, binding, _SideLength, _BorderColor, _Color, _FillColorOpacity, _BorderColorOpacity, _Angle);
        }
    }

    public enum HighlightMode { FullBlock, SourceRange, StructuralSelection, MarkLines }

    public class BlockHighlighterDocAdornment : TextBlockDocumentAdornment
    {
        /// <summary>
        /// This holds the fill, outline, opacity and selection-bar settings handed as-is to each
        /// BlockHighlighterAdornment built from this instance.
        /// </summary>
        BlockHighlighterDrawing _BlockHighlighterDrawing;

        public BlockHighlighterDocAdornment(DevExpress.CodeRush.StructuralParser.SourcePoint startPoint, DevExpress.CodeRush.StructuralParser.SourcePoint endPoint, BlockHighlighterDrawing blockHighlighterDrawing, DevExpress.ZenmeRix.Platform.Drawing.Color color)
            : base("", startPoint, endPoint)
        {
            _Color = color;
            _BlockHighlighterDrawing = blockHighlighterDrawing;
        }

        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            return new BlockHighlighterAdornment(feature, binding, _Color, _BlockHighlighterDrawing);
        }
    }

    public enum SelectionBarStyle { Thin, Thick }

    public class SelectionBars
    {
        SelectionBar _StartSelectionBar, _EndSelectionBar;
        bool _DrawSelectionBars;
        /// <summary>
        /// The default of 2 makes a new instance report the Thick style.
        /// </summary>
        int _SelectionBarThickness = 2;

        public SelectionBars() { }
        public SelectionBars(Rect startRect, Rect endRect)
        {
            _StartSelectionBar = new SelectionBar(startRect);
            _EndSelectionBar = new SelectionBar(endRect);
        }

        public void SetSelectionBarThickness(SelectionBarStyle selectionBarStyle)
        {
            // Thick maps to 2 and any other style to 1, so SelectionBarStyle reads the same style
            // back.
            if (selectionBarStyle == CodeRush.PlugInCore.Adornments.SelectionBarStyle.Thick)
                _SelectionBarThickness = 2;
            else
                _SelectionBarThickness = 1;
        }

        public SelectionBarStyle SelectionBarStyle
        {
            get 
            {
                // Derived from the stored thickness, so any value above 1 counts as Thick.
                return _SelectionBarThickness > 1 ? SelectionBarStyle.Thick : SelectionBarStyle.Thin;
            }
        }

        public bool DrawSelectionBars
        {
            get { return _DrawSelectionBars; }
            set { _DrawSelectionBars = value; }
        }

        public void SetSelectionStartBar(Rect startRect)
        {
            _StartSelectionBar = new SelectionBar(startRect);
        }

        public void SetSelectionEndBar(Rect endRect)
        {
            _EndSelectionBar = new SelectionBar(endRect);
        }

        /// <summary>
        /// With both bars cleared, IsSimpleBars becomes true until both are set again.
        /// </summary>
        public void ResetSelectionBars()
        {
            _StartSelectionBar = null;
            _EndSelectionBar = null;
        }

        public SelectionBar StartSelectionBar
        {
            get { return _StartSelectionBar; }
        }

        public SelectionBar EndSelectionBar
        {
            get { return _EndSelectionBar; }
        }

        public bool IsSimpleBars
        {
            // True when either bar is missing, as with the parameterless constructor.
            get { return _StartSelectionBar == null || _EndSelectionBar == null; }
        }

        public int SelectionBarThickness
        {
            get { return _SelectionBarThickness; }
        }
    }

    public class SelectionBar
    {
        double _Width = 6;
        double _Height = 6;

        public SelectionBar(double width, double height)
        {
            _Width = width;
            _Height = height;
        }

        /// <summary>
        /// Only the rectangle's size is kept; its position is dropped.
        /// </summary>
        public SelectionBar(Rect r) : this(r.Width, r.Height) { }

        public double Width 
        {
            get { return _Width; }
        }

        public double Height
        {
            get { return _Height; }
        }
    }

    public class BlockHighlighterDrawing
    {
        SelectionBars _SelectionBars;
        /// <summary>
        /// Both fill and outline are on by default.
        /// </summary>
        bool _FillRange = true;
        bool _OutlineRange = true;

        public BlockHighlighterDrawing() { }

        /// <summary>
        /// The parameterless constructor leaves both opacities at 0, while this one sets them
        /// directly.
        /// </summary>
        public BlockHighlighterDrawing(double colorOpacity, double borderOpacity)
        {
            ColorOpacity = colorOpacity;
            BorderOpacity = borderOpacity;
        }

        public BlockHighlighterDrawing(SelectionBars selectionBars)
            : this(0.04, 0.04)
        {
            _SelectionBars = selectionBars;
        }

        public bool FillRange
        {
            get { return _FillRange; }
            set { _FillRange = value; }
        }

        public bool OutlineRange
        {
            get { return _OutlineRange; }
            set { _OutlineRange = value; }
        }

        public SelectionBars SelectionBars
        {
            get
            {
                // Lazily creates an empty SelectionBars, whose bars are null, so reading this
                // property always yields an object.
                if (_SelectionBars == null)
                    _SelectionBars = new SelectionBars();
                return _SelectionBars;
            }
            set { _SelectionBars = value; }
        }

        public bool DrawSelectionBars
        {
            // Reads the field rather than the property so that a query never creates a
            // SelectionBars. Without one, the answer is false.
            get { return _SelectionBars?.DrawSelectionBars ?? false; }
            // Setting goes through the lazy property, so it creates a SelectionBars if none exists
            // yet.
            set { SelectionBars.DrawSelectionBars = value; }
        }

        public bool IsSimpleBars
        {
            // False when no SelectionBars exists, although a freshly created one reports true.
            get { return _SelectionBars?.IsSimpleBars ?? false; }
        }

        public SelectionBar StartSelectionBar
        {
            get
            {
                return _SelectionBars?.StartSelectionBar;
            }
        }

        public SelectionBar EndSelectionBar
        {
            get
            {
                return _SelectionBars?.EndSelectionBar;
            }
        }

        public int SelectionBarThickness
        {
            get
            {
                // Falls back to 2, the same as SelectionBars' own default, when no bars object
                // exists.
                return _SelectionBars?.SelectionBarThickness ?? 2;
            }
        }

        public bool IsSelection { get; set; }
        public double ColorOpacity { get; set; }
        public double BorderOpacity { get; set; }
    }

    public class CornerBeaconDocAdornment : TextViewDocumentAdornment
    {
        double _Distance = 26;

        public CornerBeaconDocAdornment(DevExpress.CodeRush.Core.DocPoint startPoint, DevExpress.CodeRush.Core.DocPoint endPoint, double distance, Color color)
            : base("", startPoint, endPoint)
        {
            // The constructor always overwrites the 26 default with the caller's distance.
            _Distance = distance;
            _Color = color;
        }

        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            return new CornerBeaconAdornment(feature, binding, _Distance, _Color);
        }
    }

    public class LocatorBeaconDocAdornment : TextViewDocumentAdornment
    {
        /// <summary>
        /// Start and end are the same point, so the beacon is anchored to a single spot.
        /// </summary>
        public LocatorBeaconDocAdornment(DevExpress.CodeRush.Core.DocPoint point, Color color) : base("", point, point)
        {
            _Color = color;
        }

        protected override DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
        {
            return new LocatorBeaconAdornment(feature, binding, _Color);
        }
    }

    public abstract class TextViewDocumentAdornment : DevExpress.ZenmeRix.Adornments.TextDocumentAdornment, ITextViewDocumentAdornment
    {
        /// <summary>
        /// The subclasses overwrite this field in their constructors. It keeps the SteelBlue
        /// default only if a subclass leaves it untouched.
        /// </summary>
        protected Color _Color = Colors.SteelBlue;

        public TextViewDocumentAdornment(string feature, DevExpress.CodeRush.Core.DocPoint start, DevExpress.CodeRush.Core.DocPoint end) : base(feature, start, end) { }

        public AnimatedAdornment CreateTextViewAdornment(DevExpress.CodeRush.Core.TextView view)
        {
            // The binding ties Start and End to this particular view, so a separate adornment is
            // built for each view.
            DevExpress.ZenmeRix.Adornments.IElementFrame binding = CreateBinding(view, Start, End);
            return NewAdornment(Feature, binding) as AnimatedAdornment;
        }
    }

    public abstract class TextBlockDocumentAdornment : DevExpress.ZenmeRix.Adornments.AdornmentBase, ITextViewDocumentAdornment
    {
        protected DevExpress.CodeRush.StructuralParser.SourcePoint _StartPoint;
        protected DevExpress.CodeRush.StructuralParser.SourcePoint _EndPoint;
        protected abstract DevExpress.ZenmeRix.Adornments.TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding);
        protected Color _Color = Colors.SteelBlue;

        public TextBlockDocumentAdornment(string feature) : base(feature) { }
        /// <summary>
        /// The feature-only constructor leaves both points at their default values.
        /// </summary>
        public TextBlockDocumentAdornment(string feature, DevExpress.CodeRush.StructuralParser.SourcePoint start, DevExpress.CodeRush.StructuralParser.SourcePoint end) : base(feature) { _StartPoint = start; _EndPoint = end; }

        public virtual AnimatedAdornment CreateTextViewAdornment(DevExpress.CodeRush.Core.TextView view)
        {
            DevExpress.ZenmeRix.Adornments.BindingManager manager = DevExpress.CodeRush.Core.CodeRush.Adornments.BindingManager;
            // Without a binding manager there is no way to bind the block, so no adornment is
            // created.
            if (manager == null)
                return null;
            // Binding is done by the manager from parsed SourcePoints rather than by CreateBinding
            // with DocPoints.
            DevExpress.ZenmeRix.Adornments.IElementFrame binding = manager.CreateBlockPointsBinding(view, _StartPoint, _EndPoint);
            return NewAdornment(Feature, binding) as AnimatedAdornment;
        }
    }

    public interface IAnimatedAdornment
    {
        bool RedrawFrame();
    }

    public interface ITextViewDocumentAdornment
    {
        AnimatedAdornment CreateTextViewAdornment(DevExpress.CodeRush.Core.TextView view);
    }
}
