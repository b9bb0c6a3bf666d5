/*
 * Draws icon tiles and holds their data. TileIconVisual reloads the current color options into the
 * painter it is given and registers the painter's image opacity and text color as named
 * properties. On each render it reads the TileIconData attached as Object and paints it within the
 * tile bounds. TileIconData records a range, element point, image and size, defaulting to 16 by
 * 16, plus a settable TextValue.
 */
namespace CR_DebuggerVisualizer {
    using System;
    using System.Drawing;

    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.CodeRush.StructuralParser;

    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.Platform.Drawing;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
    using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
    using Property = DevExpress.ZenmeRix.Platform.Drawing.Property;
    class TileIconVisual: TileVisual, ITileAdornment {
        const string TextColorPropertyName = "TextColor";
        const string ImageOpacityName = "ImageOpacity";

        TileIconData _Data;
        TileIconPainter _Painter;
        public TileIconVisual(IElementFrame binding, TileIconPainter painter)
            : base(binding) {
            // The painter comes from the caller; its colors are reloaded from the current options
            // each time a visual is built.
            _Painter = painter;
            _Painter.ReloadColors(Options.ColorOptions.Current);
            RegisterProperty(ImageOpacityName, _Painter.ImageOpacityProperty);
            RegisterProperty(TextColorPropertyName, _Painter.TextColorProperty);
        }

        public override void Render(IDrawingSurface context) {
            // Refreshed from Object on every render, so Data holds the object seen at the last
            // render, or null before then or when that object was not TileIconData.
            _Data = Object as TileIconData;
            // Anything other than TileIconData draws nothing.
            if(_Data == null)
                return;

            Rect rect = CalculateTileRenderGeometry().Bounds;
            _Painter.DrawTileIcon(context, rect, Data);
        }
        internal TileIconData Data {
            get { return _Data; }
        }

        public override bool ReserveSpace {
            get { return true; }
        }

        #region ITileAdornment Members
        /// <summary>
        /// Explicit interface member that returns the same cached data typed as object.
        /// </summary>
        object ITileAdornment.Data {
            get { return Data; }
        }
        #endregion
    }
    class TileIconData {

        readonly SourceRange _Range;
        /// <summary>
        /// Defaults width and height to 16, the same size DocumentTileIcon falls back to when no
        /// data is attached.
        /// </summary>
        public TileIconData(SourceRange range, SourcePoint elementPoint, IconImage image) : this(range, elementPoint, image, 16, 16) {
        }
        public TileIconData(SourceRange range, SourcePoint elementPoint, IconImage image, double width, double height) {
            _Range = range;
            _ElementPoint = elementPoint;
            _Width = width;
            _Height = height;
            _PlatformImage = image;
        }
       public SourceRange Range { get { return _Range; } }
       public SourcePoint ElementPoint { get { return _ElementPoint; } }
       public IconImage PlatformImage {
            get { return _PlatformImage; }
        }
       public double Width { get { return _Width; } }
       public double Height { get { return _Height; } }
       /// <summary>
       /// The only member that can change after construction; all others are set once by the
       /// constructor.
       /// </summary>
       public string TextValue { get; set; }
        readonly SourcePoint _ElementPoint;
        readonly double _Width;
        readonly double _Height;
        readonly IconImage _PlatformImage;
    }
}
