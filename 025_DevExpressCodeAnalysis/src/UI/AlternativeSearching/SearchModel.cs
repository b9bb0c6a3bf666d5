namespace DevExpress.CodeAnalysis.UI.AlternativeSearching {
	/// <summary>
	/// What a completion list searches its alternatives in; the naming suggestions' statistics service makes one per
	/// declaration and the completion set keeps it (no caller reads into it).
	/// </summary>
	public class SearchModel {
	}
}
