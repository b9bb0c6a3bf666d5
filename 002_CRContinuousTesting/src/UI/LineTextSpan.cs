/*
 * Immutable pair of a line number and a TextSpan, marking a range of text on one line.
 */
using System;
using System.Windows;

namespace CR_ContinuousTesting.UI {
  public struct LineTextSpan {
    int line;
    TextSpan span;

    public int Line {
      get { return line; }
    }

    public TextSpan Span {
      get { return span; }
    }

    public LineTextSpan(int line, TextSpan span) {
      this.line = line;
      this.span = span;
    }
  }
}
