/*
 * Document-level selection highlight that stores a color and creates a CRSelectionMarker with it
 * for each view binding, which draws the bracket outline.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine {
	public class DocumentSelectionMarker : TextDocumentAdornment {
		Color _Color;
		public DocumentSelectionMarker (string feature, DocPoint start, DocPoint end, Color color)
			: base (feature, start, end)
		{
			_Color = color;
		}
		protected override TextViewAdornment NewAdornment (string feature, IElementFrame binding)
		{
			return new CRSelectionMarker (feature, binding, _Color);
		}
	}
}
