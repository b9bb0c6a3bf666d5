namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>What a parser engine reads of a document: its tree, its language and its text, and a full parse.</summary>
	public partial interface IDocument {
		LanguageElement FileNode { get; }
		string Name { get; }
		string Language { get; }
		/// <summary>The range of the whole text.</summary>
		SourceRange Range { get; }
		string GetText(int startLine, int startOffset, int endLine, int endOffset);
		string GetText(SourceRange range);
		/// <summary>Parses the whole text again.</summary>
		void FullParse();
	}
}
