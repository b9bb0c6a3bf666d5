namespace DevExpress.CodeAnalysis.UI.CodeView {
	/// <summary>The syntax data a code view shows, with its classified spans and links.</summary>
	public interface ISyntaxDataEx : ISyntaxData {
	}
}
