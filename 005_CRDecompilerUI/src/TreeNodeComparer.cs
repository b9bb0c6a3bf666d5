using System;
using System.Collections.Generic;

namespace CR_DecompilerUI {
	/// <summary>Orders tree nodes by name, ordinal and case-insensitive.</summary>
	public class TreeNodeComparer : IComparer<TreeNode> {
		public int Compare(TreeNode x, TreeNode y) {
			if (x == null || y == null)
				return x == y ? 0 : (x == null ? -1 : 1);
			return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
