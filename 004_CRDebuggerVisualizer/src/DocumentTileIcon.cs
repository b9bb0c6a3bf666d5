/*
 * Places an icon tile at a document point. CreateBinding works out the tile frame's position and
 * size, shifting it for collapsed code and for overlaps. NewAdornment then hands that frame and
 * the painter to a TileIconVisual, which draws it under a hand cursor. The size comes from the
 * TileIconData attached as Object, falling back to 16 by 16.
 */
namespace CR_DebuggerVisualizer {
    using System;

    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    class DocumentTileIcon: TextDocumentTile {
        TileIconPainter _Painter;
        public DocumentTileIcon(DocPoint point, CoreEventHub master, TileIconPainter painter): base(point, master) {
            _Painter = painter;
        }
        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
            // Starts from the tile's own start position; the offset may be moved below before the
            // frame is built.
            SourcePoint sp = new SourcePoint(Start.Row, Start.Column);
            TextDocument document = view.TextDocument;
            if(document != null) {
                LanguageElement node = document.GetNodeAt(sp);
                if(node != null)
                    if(document.InCollapsedRange(node, view))
                        sp.Offset = sp.Offset + 2;
            }
            TileElementFrame f = new TileElementFrame(view, new SourceRange(sp));
            TileIconData icon = Object as TileIconData;
            if(icon != null) {
                f.TileWidth = icon.Width;
                f.TileHeight = icon.Height;
            } else {
                f.TileWidth = 16;
                f.TileHeight = 16;
            }
            Rect r = f.CalculateGeometry().Bounds;
            // Only the middle half of the tile's height is tested for overlap, so content that
            // touches just the top or bottom edge does not move the tile.
            r = TrimHeight(r);
            Rect intersectedBounds = view.GetIntersectedBounds(r);
            // If the trimmed bounds intersect something in the view, the frame is shifted to the
            // right.
            if(!intersectedBounds.IsEmpty) {
                f.ShiftToTheRight(view);
            }
            return f;
        }
        Rect TrimHeight(Rect bounds) {
            if(bounds.IsEmpty)
                return bounds;
            // Example: a rect at Y 100 with height 16 becomes Y 104 with height 8, the band from
            // one quarter to three quarters down. Empty bounds are returned unchanged.
            double trimValue = bounds.Height / 4;
            Rect result = bounds.Offset(0, trimValue);
            result.Height = trimValue * 2;
            return result;
        }
        public override bool ReserveSpace {
            get { return true; }
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
            TileIconVisual adornment = new TileIconVisual(binding, _Painter);
            adornment.Cursor = Cursors.Hand;
            return adornment;
        }
    }
}
