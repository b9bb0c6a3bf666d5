/*
 * For a text view with no selection, the editor adornment builds a rectangle covering the caret's
 * line, from just right of the gutter across the view. It passes that rectangle to a view-port
 * adornment, which fills it with one color. The first class recomputes the geometry on each
 * request. The second stores the color, rectangle, caret line and width, then paints the rectangle
 * from its own origin and reports itself as not hit-test visible.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Rectangle = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace CR_LineHighlighter
{
   public class LineHighlighterEditorAdornment : EditorAdornment
   {
      private Color _LineColor;
      public LineHighlighterEditorAdornment(Color lineColor)
      {
         _LineColor = lineColor;
         this.Feature = "CR_LineHighlighter";
      }

      protected override TextViewAdornment GetTextViewAdornment(TextView textView)
      {
         // Returning null here produces no highlight at all, both when there is no view and while
         // any text is selected.
         if (textView == null || textView.Selection.Exists)
         {
            return null;
         }

         int LogicalCaretLine = textView.Caret.Line;
         int CaretDisplayLeftColumn = textView.GetDisplayLeftColumn(LogicalCaretLine);
         // A zero left column is raised to 1 before asking the view for a point, so only the Y of
         // that point is taken from the caret line.
         if (CaretDisplayLeftColumn == 0)
            CaretDisplayLeftColumn++;
         Point LineTopLeft = Point.ConvertFrom(textView.GetPoint(LogicalCaretLine, CaretDisplayLeftColumn));
         double HalfBorderWidth = 1.5;

         // Example: with a view 800 wide and a gutter 40 wide, the rectangle starts at x 41.5 and
         // is 798.5 wide.
         double Width = textView.Width - HalfBorderWidth;
         double LeftOffset = textView.GutterWidth + HalfBorderWidth;
         // The top comes from the caret line's point and the height is exactly one text line.
         Rectangle LineRect = new Rectangle(
            LeftOffset,
            LineTopLeft.Y,
            Width,
            textView.TextLineHeight);

         return new LineHighlighterViewAdornment(textView, _LineColor, LineRect, LogicalCaretLine, Width);
      }
   }

   public class LineHighlighterViewAdornment : ViewPortAdornment
   {
      private Color _LineColor;
      private Rectangle _Rect;
      private int _CaretLine;
      private double _Width;

      public LineHighlighterViewAdornment(TextView textView, Color lineColor, Rectangle lineRect, int caretLine, double width)
         : base(textView, lineRect.TopLeft, false)
      {
         _LineColor = lineColor;
         _Rect = lineRect;
         _CaretLine = caretLine;
         _Width = width;
      }

      public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
      {
         Point ScreenPoint = CalculateGeometry().ToLocation().Location;
         // The rectangle is drawn at the local origin with the stored size, and the same color is
         // used for fill and outline.
         Rectangle Rect = new Rectangle(0.0, 0.0, _Rect.Width, _Rect.Height);
         context.DrawRectangle(_LineColor, _LineColor, Rect);
      }

      public override bool IsHitTestVisible
      {
         get
         {
            return false;
         }
      }

      public int CaretLine
      {
         get
         {
            return _CaretLine;
         }
      }

      public double Width
      {
         get
         {
            return _Width;
         }
      }
   }
}
