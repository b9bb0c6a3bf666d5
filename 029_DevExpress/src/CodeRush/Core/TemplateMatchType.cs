namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Unknown is zero, so the default means no match type is known.
	/// </summary>
	public enum TemplateMatchType {
		Unknown = 0,
		Static = 1,
		Dynamic = 2,
		/// <summary>The template engine's names: a template whose name is matched as written, and one whose name holds
		/// dynamic parts (an input word, read as a pattern).</summary>
		ExactMatch = Static,
		StandardMatch = Dynamic,
		InputWord = Dynamic,
		Regex = Dynamic,
	}// enum TemplateMatchType
}// namespace DevExpress.CodeRush.Core
