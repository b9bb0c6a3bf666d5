namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// An object that names itself for display: the options dialog indexes a tree node by its tag's
	/// display text when the tag has one (an options page's formatting rule, for example).
	/// </summary>
	public interface IWithDisplayText {
		string GetDisplayText();
	}
}
