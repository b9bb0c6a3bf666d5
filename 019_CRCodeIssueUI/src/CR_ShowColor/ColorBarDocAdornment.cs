/*
 * Places a color bar tile under a run of characters in a text view and supplies the
 * ColorBarAdornment that paints it, with a hand cursor. The tile's place and size come from the
 * ColorBarData passed in as the tile's object.
 */
using System;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Colors;
using Cursor = DevExpress.ZenmeRix.Platform.Drawing.Cursor;

namespace CR_ShowColor
{
   class ColorBarDocAdornment : TextDocumentTile
   {
      public ColorBarDocAdornment(DocPoint start, DocPoint end, CoreEventHub master, object obj)
         : base( start, end, master, obj)
      {
      }

      protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
      {
         ColorBarData data = this.Object as ColorBarData;

         // The frame spans NumCharactersUnderlined characters from StartOffset on StartLine. The
         // tile is one pixel wider than that span and a third of its height tall, sitting a third
         // of the height down; a height of 15 gives 4.95 for both.
         TileElementFrame deb = new TileElementFrame(view, new SourceRange(data.StartLine, data.StartOffset, data.StartLine, data.StartOffset + data.NumCharactersUnderlined));
         ElementFrameGeometry theGeometry = deb.CalculateTileGeometry();
         double charWidth = theGeometry.Bounds.Width;
         double charHeight = theGeometry.Bounds.Height;
         deb.TileWidth = charWidth + 1;
         deb.YOffset = charHeight * .33;
         deb.TileHeight = charHeight * .33;
         return deb;
      }

      protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
      {
         return new ColorBarAdornment(binding) { Cursor = Cursor.Hand };
      }
   }
}
