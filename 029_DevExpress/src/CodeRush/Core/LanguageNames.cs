namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// The language ids that CodeRush.Language.Active and a document's Language give, by name (the refactorings compare
	/// them: create overload, the shady binary operator provider); the same texts the language services test.
	/// </summary>
	public static class LanguageNames
	{
		public const string CSharp = "CSharp";
		public const string Basic = "Basic";
		public const string JavaScript = "JavaScript";
		public const string HTML = LanguageServices.STR_HTML;
	}
}
