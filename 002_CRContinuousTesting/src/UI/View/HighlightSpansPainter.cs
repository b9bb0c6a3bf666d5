/*
 * Decorates another line painter by giving spans a background before passing them on. Covered
 * spans get CoveredBrush; otherwise uncovered spans get NotCoveredBrush; spans outside ActiveSpans
 * are faded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows;
using CR_ContinuousTesting.UI.View.CodeView;

namespace CR_ContinuousTesting.UI.View {
  public class HighlightSpansPainter : FormattedLinePainterDecorator {
    public HighlightSpansPainter(IFormattedLinePainter painterForDecorate) : base(painterForDecorate) { }

    public IEnumerable<LineTextSpan> ActiveSpans { get; set; }
    public IEnumerable<LineTextSpan> CoveredSpans { get; set; }
    public IEnumerable<LineTextSpan> NotCoveredSpans { get; set; }
    public IContinuousTestingFormatMap FormatMap { get; set; }

    /// <summary>
    /// A null span list counts as no match; a match needs the same line number and overlapping
    /// spans.
    /// </summary>
    private bool OverlapsWith(TextSpan textSpan, int line, IEnumerable<LineTextSpan> spans) {
      if(spans == null) {
        return false;
      }
        foreach(var s in spans) {
          if(s.Line == line && textSpan.OverlapsWith(s.Span)) {
            return true;
          }
      }
        return false;
    }


    private FormattedTextSpan GetTextSpanWithBackground(FormattedTextSpan text, Brush brush) {
      // Wraps the existing run properties in a new GenericTextRunProperties, sets its background,
      // and returns a new span with the same text and range.
      GenericTextRunProperties prop = new GenericTextRunProperties(text.Properties);
      prop.SetBackgroundBrush(brush);
      text = new FormattedTextSpan(text.Text, text.Span, prop);
      return text;
    }

    public override void RenderFormattedText(FormattedTextSpan text, System.Windows.Point point, IFormattedLine line) {
      Brush backBrush = null;
      if(OverlapsWith(text.Span, line.LineNumber, CoveredSpans)) {
        backBrush = FormatMap.CoveredBrush;
      } else if(OverlapsWith(text.Span, line.LineNumber, NotCoveredSpans)) {
        backBrush = FormatMap.NotCoveredBrush;
      }
      if(backBrush != null) {
        // The brush is cloned before its opacity changes, so the brush held by FormatMap keeps
        // full opacity; for example, a covered span that is not active draws at 0.4.
        backBrush = backBrush.Clone();
        if(!OverlapsWith(text.Span, line.LineNumber, ActiveSpans)) {
          backBrush.Opacity = 0.4;
        }
        text = GetTextSpanWithBackground(text, backBrush);
      }
      DecoratedPainter.RenderFormattedText(text, point, line);
    }
  }
}
