using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_ShowMetrics
{
	/// <summary>The tile of a member's metric at the start of its first line; Object is the value's text.</summary>
	class MetricsDocumentTile : TextDocumentTile
	{
		readonly LanguageElement _Element;

		public MetricsDocumentTile(DocPoint point, CoreEventHub master, LanguageElement element)
			: base(point, master)
		{
			_Element = element;
		}

		public LanguageElement Element { get { return _Element; } }

		/// <summary>A tile as wide as the value's text in the view's characters, as high as a line.</summary>
		protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
		{
			string text = Object as string;
			if (string.IsNullOrEmpty(text))
				return null;
			TileElementFrame frame = new TileElementFrame(view, new SourceRange(start.Row, start.Column, start.Row, start.Column + 1));
			ElementFrameGeometry geometry = frame.CalculateTileGeometry();
			frame.TileWidth = geometry.Bounds.Width * (text.Length + 1);
			frame.TileHeight = geometry.Bounds.Height;
			return frame;
		}

		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
		{
			return new MetricsTileVisual(binding, Master, Object);
		}
	}
}
