/*
 * Orders FileChange objects by start point, last first, so changes further down a file come before
 * earlier ones. Nulls sort first.
 */
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class ReverseFileChangeSorter : IComparer {
		int IComparer.Compare(object x, object y) {
			return Compare(x as FileChange, y as FileChange);
		}
		public int Compare(FileChange x, FileChange y) {
			if (x == null && y == null) {
				return 0;
			}
			if (x == null) {
				return -1;
			}
			if (y == null) {
				return 1;
			}
			if (x == y) {
				return 0;
			}
			SourceRange xRange = x.Range;
			SourceRange yRange = y.Range;
			SourcePoint xPoint = xRange.Start;
			SourcePoint yPoint = yRange.Start;
			// Changes at the same start keep ascending Order, e.g. an insertion's start break (0),
			// its text (1) and its end break (2).
			if (xPoint == yPoint) {
				if (x.Order == y.Order) {
					return 0;
				} else if (x.Order < y.Order) {
					return -1;
				} else
					return 1;
			} else
				return -xPoint.CompareTo(yPoint);
		}
	}
}
