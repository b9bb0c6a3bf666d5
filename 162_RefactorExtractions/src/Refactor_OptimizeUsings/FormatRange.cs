/*
 * Keeps a span of a text document as a pair of edit points and formats that span on request. The
 * Range getter runs ValidateRange first. ValidateRange rebuilds the cached SourceRange from the
 * edit points' current line and offset. Format then passes that range to the document's own Format
 * call.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_OptimizeUsings
{
  public class FormatRange
  {
    private EditPoint _Start;
    private EditPoint _End;
    /// <summary>
    /// Cached range. It starts empty and is rebuilt only when either edit point's line or offset no
    /// longer matches it.
    /// </summary>
    private SourceRange _Range = SourceRange.Empty;

    public FormatRange(TextDocument document, SourceRange range)
    {
      int column;

      // The column reported through the out parameter is not used.
      _Start = document.CreateEditPoint(range.Start.Line, range.Start.Offset, "FormatRangeStart", out column);
      _End = document.CreateEditPoint(range.End.Line, range.End.Offset, "FormatRangeStart", out column);
    }

    /// <summary>
    /// For eliminate exception "Specified co-ordinates are outside the document range"
    /// </summary>
    private void ValidateRange()
    {
      // If either edit point is missing, the range is reported as empty, so Format returns without
      // doing anything.
      if (_Start == null || _End == null)
      {
        _Range = SourceRange.Empty;
        return;
      }

      if (_Range.Start.Line != _Start.Line ||
          _Range.Start.Offset != _Start.Offset ||
          _Range.End.Line != _End.Line ||
          _Range.End.Offset != _End.Offset)
        _Range = new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
    }

    /// <summary>
    /// Format Range
    /// </summary>
    public void Format()
    {
      // Reading Range refreshes the cache first, so formatting uses the edit points' present
      // positions.
      SourceRange range = this.Range;
      if (range.IsEmpty)
        return;

      TextDocument document = _Start.TextDocument;

      if (document == null)
        return;

      document.Format(range, true);
    }

    public SourceRange Range
    {
      get
      {
        ValidateRange();
        return _Range;
      }
    }
  }
}
