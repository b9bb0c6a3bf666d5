using System;
using System.Collections;

namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Orders products by title, ignoring case (the user guide's product list).
	/// </summary>
	public class ZenmeRixProductComparer : IComparer {
		public int Compare(object x, object y) {
			ZenmeRixProduct first = (ZenmeRixProduct)x;
			ZenmeRixProduct second = (ZenmeRixProduct)y;
			return string.Compare(first == null ? null : first.Title, second == null ? null : second.Title, StringComparison.OrdinalIgnoreCase);
		}
	}
}
