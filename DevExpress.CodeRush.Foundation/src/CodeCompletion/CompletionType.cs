namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	/// <summary>
	/// The kind of a completion entry (what the IDE's icon shows), the kinds the completion list filters by, and the
	/// kinds of the expansions made when an entry is committed (arguments, creation, override, implementation).
	/// </summary>
	public enum CompletionType {
		None, Unknown, All, Namespace, Using, Class, Struct, Interface, Enum, Delegate, Method, ExtensionMethod, Event,
		Property, Field, Variable, VariableInitializers, Attribute, Keyword, Snippet, VSSnippet, Arguments, Create,
		Override, Impl,
	}
}
