namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>
	/// Formats source by the user's formatting rules.
	/// </summary>
	public interface IFormattingService {
		/// <summary>
		/// Formats the range of the file; false when nothing could be formatted.
		/// </summary>
		bool Format(SourceFile file, SourceRange range);
	}
}
