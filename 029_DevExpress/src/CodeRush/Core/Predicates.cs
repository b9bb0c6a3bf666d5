namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Predicates for List.RemoveAll, FindAll and the like.
	/// </summary>
	public static partial class Predicates {
		public static bool IsNull<T>(T item) where T : class {
			return item == null;
		}
	}
}
