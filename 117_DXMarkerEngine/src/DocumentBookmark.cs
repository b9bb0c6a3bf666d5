/*
 * Document-level bookmark marker that creates a CRBookmarkAdornment for each view, passing the
 * base marker's color and selection flags along with its index name and text color.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine {
	public class DocumentBookmark : DocumentMarker {
		string _IndexName;
		Color _TextColor;
		public DocumentBookmark (string feature, DocPoint start, DocPoint end, Color color, string indexName, Color textColor)
			: base (feature, start, end, color)
		{
			_IndexName = indexName;
			_TextColor = textColor;
		}
		protected override TextViewAdornment NewAdornment (string feature, IElementFrame binding)
		{
			// The selection flags come from the DocumentMarker constructor.
			return new CRBookmarkAdornment (feature, binding, Color, _IndexName, _TextColor, _HasSelection, _SelectionCursorInStart);
		}

		public Color TextColor {
			get { return (Color)GetValue ("TextColor"); }
			set { SetValue ("TextColor", value); }
		}
	}
}
