/*
 * Tracks the source ranges currently marked: an optional arguments range plus a sliding window of
 * the two most recent statement ranges, which All yields with the arguments range first.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
  internal class CurrentRanges
  {
    private Queue<SourceRange> _ActiveRanges = new Queue<SourceRange>();

    public SourceRange ArgumentsRange { get; set; }

    public SourceRange ActiveRange
    {
      get { return _ActiveRanges.LastOrDefault(); }
    }

    public void AddStatementRange(SourceRange range)
    {
      // Only two statements are kept: adding A, B, C leaves B and C, and ActiveRange returns C.
      _ActiveRanges.Enqueue(range);
      if (_ActiveRanges.Count > 2)
        _ActiveRanges.Dequeue();
    }

    public void Clear()
    {
      _ActiveRanges.Clear();
      ArgumentsRange = SourceRange.Empty;
    }

    public IEnumerable<SourceRange> All()
    {
      if (!ArgumentsRange.IsEmpty)
        yield return ArgumentsRange;
      foreach(SourceRange active in _ActiveRanges)
        yield return active;
    }
  }
}
