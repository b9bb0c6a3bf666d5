namespace DevExpress.CodeAnalysis {
	/// <summary>A control with a filter box: the text typed in it.</summary>
	public interface IHasFilterText {
		string FilterText { get; }
	}
}
