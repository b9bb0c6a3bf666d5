/*
 * Orders setting nodes by Name using culture-sensitive string.Compare; if either item is not an
 * ISettingNode, the two compare as equal.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Settings {
	class ISettingNodeComparer<T> : IComparer<T> {
		public int Compare(T x, T y) {
			ISettingNode x1 = x as ISettingNode;
			ISettingNode y1 = y as ISettingNode;
			if(x1 == null || y1 == null)
				return 0;
			string xName = x1.Name;
			string yName = y1.Name;
			return string.Compare(xName, yName);
		}
	}
}
