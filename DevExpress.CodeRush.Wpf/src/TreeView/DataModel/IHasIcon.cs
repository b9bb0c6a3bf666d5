using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Wpf.TreeView.DataModel {
	/// <summary>An item shown with the icon of its kind.</summary>
	public interface IHasIcon {
		IconKind IconKind { get; }
	}
}
