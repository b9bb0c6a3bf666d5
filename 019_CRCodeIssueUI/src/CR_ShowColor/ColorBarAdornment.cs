/*
 * Paints one color bar tile by filling the tile's bounds with the color from its ColorBarData.
 * When the color is partly transparent, it first draws a white and black line pair and a row of
 * alternating white and black dashes along the bottom edge. The colored bottom line is drawn last,
 * over that pattern.
 */
using System;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_ShowColor
{
   class ColorBarAdornment : TileVisual
   {
      public ColorBarAdornment(IElementFrame binding)
         : base( binding)
      {
      }

      public override void Render(IDrawingSurface context)
      {
         // Tiles whose attached object is not ColorBarData draw nothing.
         ColorBarData data = this.Object as ColorBarData;
         if (data == null)
            return;
         Rect fullBounds = this.CalculateTileRenderGeometry().Bounds;
         Color theDrawColor = Color.ConvertFrom(data.BarColor);
         context.DrawRectangle(theDrawColor, 0, null, null, null, fullBounds);
         // The right edge is truncated to an int, and the dash loop below walks whole pixels from
         // the truncated left edge up to this value.
         int thex2 = (int)fullBounds.Right;
         // Only colors with alpha below 255 get the white and black pattern; opaque colors get
         // just the filled rectangle and the bottom line.
         if (data.BarColor.A < 255)
         {
            Point topPoint = new Point(fullBounds.Left, fullBounds.Bottom - 1);
            Point topPoint2 = new Point(thex2, fullBounds.Bottom - 1);
            Point botPoint = new Point(fullBounds.Left, fullBounds.Bottom + 1);
            Point botPoint2 = new Point(thex2, fullBounds.Bottom + 1);
            context.DrawLine(Colors.White, topPoint, topPoint2);
            context.DrawLine(Colors.Black, botPoint, botPoint2);

            int acurx = (int)fullBounds.Left;
            int dashWidth = 7;
            // Alternates white and black dashes of dashWidth pixels and clips the last one at the
            // right edge. For example, from 0 to 20 it draws white 0 to 7, black 7 to 14 and white
            // 14 to 20, then stops.
            while (acurx < thex2)
            {
               int nextMarker = acurx + dashWidth;
               if (nextMarker > thex2)
                  nextMarker = thex2;

               context.DrawLine(Colors.White, new Point(acurx, fullBounds.Bottom), new Point(nextMarker, fullBounds.Bottom));
               acurx = nextMarker;
               if (acurx >= thex2)
                  continue;
               nextMarker = acurx + dashWidth;
               if (nextMarker > thex2)
                  nextMarker = thex2;

               context.DrawLine(Colors.Black, new Point(acurx, fullBounds.Bottom), new Point(nextMarker, fullBounds.Bottom));
               acurx = nextMarker;
            }
         }

         context.DrawLine(theDrawColor, fullBounds.BottomLeft, fullBounds.BottomRight, 1, 3);

      }
   }
}
