namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// A file of a project with the lines on which the names a search looks for occur; the search
	/// then visits only those lines.
	/// </summary>
	public class FilteredSourceFile {
		readonly SourceFile _File;
		readonly int[] _Lines;

		public FilteredSourceFile(SourceFile file, int[] lines) {
			_File = file;
			_Lines = lines ?? new int[0];
		}

		public SourceFile File { get { return _File; } }
		public int[] Lines { get { return _Lines; } }
	}
}
