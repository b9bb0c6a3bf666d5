namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The names under which the parser asks the loader for a service that is not registered yet;
	/// a plug-in that supplies the service registers its item under the same name.
	/// </summary>
	public static class DemandableTypes {
		public const string CodeIssue = "CodeIssue";
		public const string CodeModel = "CodeModel";
		public const string CodeStyle = "CodeStyle";
		public const string Content = "Content";
		public const string Decompiler = "Decompiler";
		public const string ExpressionSimplifier = "ExpressionSimplifier";
		public const string Graphics = "Graphics";
		public const string Language = "Language";
		public const string NamespaceImport = "NamespaceImport";
		public const string Refactoring = "Refactoring";
		public const string Searcher = "Searcher";
		public const string Solution = "Solution";
		public const string Source = "Source";
		public const string SourceTreeResolver = "SourceTreeResolver";
		public const string Strings = "Strings";
		public const string VSSettings = "VSSettings";
		public const string XmlDocParser = "XmlDocParser";
	}
}
