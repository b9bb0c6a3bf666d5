using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// Paints the editor's background over a span of a multi-line expression, so the debugger's yellow mark of the
	/// current statement is hidden there while the expression visualizer shows the tree.
	/// </summary>
	class HideVSYellowBackgroundModel : ITextRelativeAdornmentModel, IAlignedWithLine, IAligned {
		readonly LinePositionSpan span;

		public HideVSYellowBackgroundModel(LinePositionSpan span, bool textSpanIsExactMatch, int order) {
			this.span = span;
			TextSpanIsExactMatch = textSpanIsExactMatch;
			Order = order;
		}

		/// <summary>The span was computed to cover the area as it is (a gap line, an indent, a line's end).</summary>
		public bool TextSpanIsExactMatch { get; }
		/// <summary>The painting order among the backgrounds on the same line (a higher one is painted over).</summary>
		public int Order { get; }
		public string Feature => "Debug Visualizer";
		public string Layer => AdornmentLayers.CodeBackground;
		public int Line => span.Start.Line;
		public int StartCharacter => span.Start.Character;
		public int EndCharacter => span.End.Character;
		public TextLineGeometryKind Geometry => TextLineGeometryKind.TextLine;
		public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
		public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;

		public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) {
			var background = new Rectangle { Fill = DebugVisualizerService.Instance.OptionsProvider.HostOptions.EditorBackgroundBrush, IsHitTestVisible = false };
			Panel.SetZIndex(background, Order);
			return background;
		}
	}
}
