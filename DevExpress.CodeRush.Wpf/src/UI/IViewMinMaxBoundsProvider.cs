namespace DevExpress.CodeRush.Wpf.UI {
	/// <summary>The bounds of a popup's view (the smart-tag menu's): undefined until the view is made.</summary>
	public interface IViewMinMaxBoundsProvider {
		double MinWidth { get; set; }
		double MaxWidth { get; set; }
		double MinHeight { get; set; }
		double MaxHeight { get; set; }
		bool IsViewUndefined { get; }
	}
}
