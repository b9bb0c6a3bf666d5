using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.Extensions {
	public static class EnumerableExt {
		/// <summary>The item as a sequence of one.</summary>
		public static IEnumerable<T> Enumerate<T>(this T item) {
			yield return item;
		}
	}
}
