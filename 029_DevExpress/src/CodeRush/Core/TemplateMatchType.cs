namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Unknown is zero, so the default means no match type is known.
	/// </summary>
	public enum TemplateMatchType {
		Unknown = 0,
		Static = 1,
		Dynamic = 2,
	}// enum TemplateMatchType
}// namespace DevExpress.CodeRush.Core
