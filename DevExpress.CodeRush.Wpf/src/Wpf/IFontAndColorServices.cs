using System;
using System.Windows.Media;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>The editor's font and colours (the IDE's settings); EditorFontChanged tells when they change.</summary>
	public partial interface IFontAndColorServices {
		event EventHandler EditorFontChanged;
		Typeface EditorFont { get; }
		string EditorFontFamily { get; }
		double EditorFontSize { get; }
		SolidColorBrush EditorBackgroundBrush { get; }
	}
}
