using System.Windows.Media;

namespace DevExpress.CodeRush.Wpf {
	public partial interface IFontAndColorServices {
		/// <summary>The background of the editor's active current line (the parameter selector's focused part).</summary>
		SolidColorBrush EditorSelectionBackgroundBrush { get; }
		/// <summary>The border of the editor's active current line.</summary>
		SolidColorBrush EditorSelectionBorderBrush { get; }
	}
}
