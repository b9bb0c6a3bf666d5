/*
 * Orders BindedRange objects for ArrayList.Sort by the start of their range and then by its end,
 * so a sorted list runs from the top of the file to the bottom.
 */
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
  internal class BindedRangesSorter : IComparer {
    public BindedRangesSorter(){
    }

    public int Compare(object x, object y){
      return CompareBindedRanges(x as BindedRange, y as BindedRange);
    }
    private int CompareBindedRanges(BindedRange x, BindedRange y){
      if (x == null && y == null){
        return 0;
      }
      // Nulls sort after every range; an argument that is not a BindedRange becomes null through
      // the as cast and also goes last.
      if (x == null){
        return 1;
      }
      if (y == null){
        return -1;
      }
      if ((object)x == (object)y){
        return 0;
      }
      SourceRange xRange = x.Range;
      SourceRange yRange = y.Range;
      SourcePoint xPoint = xRange.Start;
      SourcePoint yPoint = yRange.Start;
      // Equal starts fall back to the end point, e.g. (3,1)-(3,5) sorts before (3,1)-(4,2).
      if (xPoint == yPoint){
        return xRange.End.CompareTo(yRange.End);
      }
      return xPoint.CompareTo(yPoint);
    }
  }
}
