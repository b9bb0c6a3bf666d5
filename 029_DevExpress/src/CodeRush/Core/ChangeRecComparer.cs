/*
 * Sorts change records with nulls first, then by ascending modified line. On the same line, a
 * Delete sorts before a record of another kind, and records of the same kind sort by ascending
 * Koef.
 */
using System.Collections;

namespace DevExpress.CodeRush.Core {
	public class ChangeRecComparer : IComparer {
		public int Compare(object x, object y) {
			ChangeRec recLeft = x as ChangeRec;
			ChangeRec recRight = y as ChangeRec;
			if (recLeft == null && recRight == null)
				return 0;
			if (recLeft != null && recRight == null)
				return 1;
			if (recLeft == null && recRight != null)
				return -1;
			if (recLeft.ModifiedLine > recRight.ModifiedLine)
				return 1;
			if (recLeft.ModifiedLine < recRight.ModifiedLine)
				return -1;
			if (recLeft.ChangeKind == recRight.ChangeKind) {
				if (recLeft.Koef < recRight.Koef)
					return -1;
				if (recLeft.Koef > recRight.Koef)
					return 1;
				return 0;
			}
			else {
				if (recLeft.ChangeKind == CodeChangeKind.Delete)
					return -1;
				return 1;
			}
		}
	}
}
