/*
 * Creates a tile icon adornment placed at the start of a source range. It is drawn by the stored
 * painter and carries the stored icon data as its Object.
 */
#region Using Directives
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using System;
#endregion

namespace CR_DebuggerVisualizer {
  internal class DocumentTileIconFactory : AdornmentFactory {
    SourceRange _TileRange;
    TileIconPainter _Painter;
    TileIconData _IconData;

    public DocumentTileIconFactory(SourceRange tileRange, TileIconPainter painter, TileIconData iconData) {
      _TileRange = tileRange;
      _Painter = painter;
      _IconData = iconData;
    }

    protected override TextDocumentAdornment CreateCore() {
      // Only the range's start point is used, and the second constructor argument is passed as
      // null.
      return new DocumentTileIcon(DevExpress.CodeRush.Core.DocPoint.From(_TileRange.Start), null, _Painter) { Object = _IconData };
    }
  }
}
