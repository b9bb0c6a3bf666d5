using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>Orders ranges by where they start, then by where they end.</summary>
	public class SourceRangeComparer : IComparer<SourceRange>, IComparer {
		public int Compare(SourceRange x, SourceRange y) {
			int result = x.Top.CompareTo(y.Top);
			return result != 0 ? result : x.Bottom.CompareTo(y.Bottom);
		}
		int IComparer.Compare(object x, object y) {
			return Compare((SourceRange)x, (SourceRange)y);
		}
	}
}
