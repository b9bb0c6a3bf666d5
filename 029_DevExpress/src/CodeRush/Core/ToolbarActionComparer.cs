/*
 * Orders toolbar actions by ascending Index, comparing the two Index values with CompareTo.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {	
	public class ToolbarActionComparer : IComparer<ToolbarAction> {
		public int Compare(ToolbarAction firstAction, ToolbarAction secondAction) {
			if (firstAction == null || secondAction == null)
				return -1;
			return firstAction.Index.CompareTo(secondAction.Index);
		}
	}
}
