using System.Windows;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// Code drawn again beside an expression's value (the tokens the expression repeats), one text per rect, in the
	/// editor's font.
	/// </summary>
	class RepeatedCodeModel : ITextRelativeAdornmentModel, IAlignedWithLine, IAligned {
		public RepeatedCodeModel(AdornmentRect[] rects, string[] texts, IOptionsProvider optionsProvider) {
			Rects = rects;
			Texts = texts;
			OptionsProvider = optionsProvider;
		}

		public AdornmentRect[] Rects { get; }
		public string[] Texts { get; }
		public IOptionsProvider OptionsProvider { get; }
		public string Feature => "Debug Visualizer";
		public string Layer => AdornmentLayers.EditorValues;
		public int Line => Rects[0].Line;
		public int StartCharacter => Rects[0].LineSpan.Start.Character;
		public int EndCharacter => Rects[Rects.Length - 1].Line == Line ? Rects[Rects.Length - 1].LineSpan.End.Character : Rects[0].LineSpan.End.Character;
		public TextLineGeometryKind Geometry => TextLineGeometryKind.TextLine;
		public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
		public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;

		public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) => new RepeatedCode(this);
	}
}
