using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// The background behind values (or repeated code) drawn over the code: it fades the code below them out, from
	/// clear to the editor's background, so the text drawn on it stays readable.
	/// </summary>
	class FadeOutBackgroundModel : ITextRelativeAdornmentModel, IAlignedWithLine, IAligned {
		readonly AdornmentRect[] rects;
		readonly IFontAndColorServices hostOptions;

		public FadeOutBackgroundModel(AdornmentRect[] rects, IFontAndColorServices hostOptions) {
			this.rects = rects;
			this.hostOptions = hostOptions;
		}

		public string Feature => "Debug Visualizer";
		public string Layer => AdornmentLayers.EditorValuesBackground;
		/// <summary>The first rect's line, from its start to the end of the last rect on that line.</summary>
		public int Line => rects[0].Line;
		public int StartCharacter => rects[0].LineSpan.Start.Character;
		public int EndCharacter => rects.Where(rect => rect.Line == Line).Max(rect => rect.LineSpan.End.Character);
		public TextLineGeometryKind Geometry => TextLineGeometryKind.TextLine;
		public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
		public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;

		public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) {
			Color background = hostOptions.EditorBackgroundBrush.Color;
			var fade = new LinearGradientBrush(Color.FromArgb(0, background.R, background.G, background.B), background, new Point(0, 0), new Point(0, 1));
			return new Rectangle { Fill = fade, IsHitTestVisible = false, Visibility = rects.Any(rect => rect.IsVisible) ? Visibility.Visible : Visibility.Collapsed };
		}
	}
}
