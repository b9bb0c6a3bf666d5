using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>The view of a <see cref="RepeatedCodeModel"/>: each repeated text drawn at its rect, in the editor's font.</summary>
	class RepeatedCode : FrameworkElement {
		readonly RepeatedCodeModel model;

		public RepeatedCode(RepeatedCodeModel model) {
			this.model = model;
			IsHitTestVisible = false;
		}

		protected override void OnRender(DrawingContext drawingContext) {
			var hostOptions = model.OptionsProvider.HostOptions;
			Color color = model.OptionsProvider.ColorOptions.ExpressionValueValueTextColor;
			double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
			double x = 0;
			for (int i = 0; i < model.Rects.Length && i < model.Texts.Length; i++) {
				if (!model.Rects[i].IsVisible)
					continue;
				x += FlyweightFormattedTextPainter<RepeatedCode>.DrawText(drawingContext, model.Texts[i], new Point(x, 0), hostOptions.EditorFont, hostOptions.EditorFontSize, color, pixelsPerDip);
			}
		}
	}
}
