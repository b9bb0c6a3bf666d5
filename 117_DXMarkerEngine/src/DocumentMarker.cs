/*
 * Document-level marker that remembers its color and whether its range is a selection. It creates
 * a CRMarkerAdornment with those values for each view binding.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine {
	public class DocumentMarker : TextDocumentAdornment {
		Color _Color;
		protected bool _HasSelection;
		protected bool _SelectionCursorInStart;

		public DocumentMarker (string feature, DocPoint start, DocPoint end, Color color)
			: base (feature, start, end)
		{
			_Color = color;
			_HasSelection = start.Row != end.Row || start.Column != end.Column;
			if (_HasSelection)
				_SelectionCursorInStart = start.Row < end.Row || (start.Row == end.Row ? start.Column < end.Column : false);
		}
		protected override TextViewAdornment NewAdornment (string feature, IElementFrame binding)
		{
			return new CRMarkerAdornment (feature, binding, _Color, _HasSelection, _SelectionCursorInStart);
		}
		protected Color Color {
			get { return _Color; }
		}
		public Color FillColor {
			get { return (Color)GetValue ("FillColor"); }
			// Keeps the pen as the darkened fill, matching CRMarkerAdornment.
			set { SetValue ("FillColor", value); SetValue ("PenColor", CRMarkerAdornment.GetPenColor (value)); }
		}
	}
}
