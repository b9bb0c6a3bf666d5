/*
 * Builds a background highlight in one color across an editor line. The constructor anchors it at
 * column 1 of that line. NewAdornment turns the line's position in the active text view into a
 * rectangle and hands it to ErrorHighlighterViewAdornment. It yields nothing while a selection
 * exists.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpressColor = DevExpress.ZenmeRix.Platform.Drawing.Color;
using DevExpressPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using DevExpressRectangle = DevExpress.ZenmeRix.Platform.Drawing.Rect;

namespace CR_UnitTestRunner {
  public class ErrorHighlighterEditorAdornment : TextDocumentAdornment {
    private int _Line;
    private DevExpressColor _Color;

    public ErrorHighlighterEditorAdornment(int line, System.Drawing.Color color)
      : base("CR_UnitTestRunner", DocPoint.From(new SourcePoint(line, 1))) {
      _Line = line;
      _Color = DevExpressColor.ConvertFrom(color);
    }

    protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame) {
      TextView textView = TextView.Active;
      if (textView == null || textView.Selection.Exists)
        return null;
      int leftColumn = textView.GetDisplayLeftColumn(_Line);
      DevExpressPoint pos = DevExpressPoint.ConvertFrom(textView.GetPoint(_Line, leftColumn));
      // Scroll offset minus the pixel width of the columns before the line's display left column;
      // e.g. scroll 40, left column 3, column width 8 gives 40 - 16 = 24.
      int horzPos = textView.HorizontalScrollPosition - (leftColumn - 1) * textView.ColumnWidth;
      double width = textView.Width;
      if (textView is IGdiTextView) {
        horzPos = 0;
      } else {
        width -= horzPos;
      }
      DevExpressRectangle highlightRectangle = new DevExpressRectangle(pos.X + horzPos, pos.Y, width, textView.TextLineHeight);
      return new ErrorHighlighterViewAdornment(feature, frame, highlightRectangle, _Color);
    }
  }
}
