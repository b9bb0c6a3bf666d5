namespace DevExpress.CodeAnalysis.CodeStyle.Options {
	/// <summary>How the IDE's code-style options ask a local to be declared (read from its implicit-type options).</summary>
	public enum LocalDeclarationStyle {
		Full,
		Inline
	}
}
