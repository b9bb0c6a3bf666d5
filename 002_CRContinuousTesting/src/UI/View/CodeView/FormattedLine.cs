/*
 * Represents one code line for rendering. Its classified spans are turned lazily into formatted
 * spans, using run properties that the interop's SyntaxFormatMap supplies for each span's type.
 * Width, height and length are computed on demand by Extensions.CalculateMetrics and cached in
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using System.Windows;
using System.Windows.Media;

namespace CR_ContinuousTesting.UI.View.CodeView {
  public class FormattedLine : IFormattedLine {
    private int lineNumber;
    private int lineLength;
    private IEnumerable<ClassifiedSpan> classifiedSpans;
    private IEnumerable<FormattedTextSpan> formattedText;
    private ICodeRushInterop interop;
    /// <summary>
    /// -1 marks a metric as not yet computed; each getter treats any negative value as a cache miss
    /// and recomputes.
    /// </summary>
    private double width = -1, height = -1;
    private int length = -1;

    public FormattedLine(int number, int length, List<ClassifiedSpan> spans, ICodeRushInterop interop) {
      lineNumber = number;
      lineLength = length;
      classifiedSpans = spans;
      this.interop = interop;
    }

    public IEnumerable<FormattedTextSpan> FormattedText {
      get {
        // The iterator runs once, on first access, and is copied into a list, so later reads reuse
        // the same spans without repeating the format lookups.
        return formattedText ?? (formattedText = new List<FormattedTextSpan>(GetFormattedText()));
      }
    }

    private IEnumerable<FormattedTextSpan> GetFormattedText() {
      foreach(var nextSpan in classifiedSpans) {
        TextRunProperties prop = interop.SyntaxFormatMap.GetTextRunProperties(nextSpan.Type);
        TextSpan ts = nextSpan.TextSpan;
        yield return new FormattedTextSpan(nextSpan.Text, ts, prop);
      }
    }

    public double Width {
      get {
        if(width >= 0) {
          return width;
        }
        CalculateSize();
        return width;
      }
    }

    public double Height {
      get {
        if(height >= 0) {
          return height;
        }
        CalculateSize();
        return height;
      }
      // Setting Height replaces the cached value; a negative value makes the next read recompute
      // all three metrics.
      set { height = value; }
    }


    public int Length {
      get {
        if(length >= 0) {
          return length;
        }
        CalculateSize();
        return length;
      }
    }

    private void CalculateSize() {
      Extensions.CalculateMetrics(this, ref width, ref height, ref length);
    }

    public int LineNumber {
      get { return lineNumber; }
    }

    public int LineLength {
      get { return lineLength; }
    }

    public Brush Background {
      get { return interop.SyntaxFormatMap.DefaultBackgroundBrush; }
    }


  }
}
