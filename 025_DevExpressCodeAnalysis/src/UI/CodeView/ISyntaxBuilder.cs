namespace DevExpress.CodeAnalysis.UI.CodeView {
	/// <summary>What builds the syntax a code view shows (the decompiler's builders).</summary>
	public interface ISyntaxBuilder {
	}
}
