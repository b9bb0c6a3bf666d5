namespace DevExpress.CodeRush.Text {
	public static partial class StringUtils {
		/// <summary>
		/// The parts of a path such as a template category's "Parent\Child" (a '\' or '/' between them); empty parts
		/// are dropped, so null or "" gives none.
		/// </summary>
		public static string[] SplitPath(string path) {
			if (string.IsNullOrEmpty(path))
				return new string[0];
			return path.Split(new char[] { '\\', '/' }, System.StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
