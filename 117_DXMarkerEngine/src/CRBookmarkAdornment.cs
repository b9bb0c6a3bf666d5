/*
 * Draws a bookmark marker: the base triangle and any selection brackets, then the bookmark's index
 * name in 7-point Arial just right of and below the triangle's apex, in a text color held as a
 * registered property.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine {
	public class CRBookmarkAdornment : CRMarkerAdornment {
		public const string TextColorPropertyName = "TextColor";
		public ColorProperty TextColorProperty;
		string _IndexName;
		public CRBookmarkAdornment (string feature, IElementFrame binding, Color color, string indexName, Color textColor, bool hasSelection, bool selectionCursorInStart)
			: base (feature, binding, color, hasSelection, selectionCursorInStart)
		{
			_IndexName = indexName;
			// Registered under TextColor so the TextColor property reads and writes this same
			// value.
			TextColorProperty = RegisterProperty (TextColorPropertyName, new ColorProperty (textColor)) as ColorProperty;
		}
		public override void Render (IDrawingSurface context)
		{
			base.Render (context);
			ElementFrameGeometry geometry;
			// The triangle is recomputed only to find its apex.
			Point[] trianglePoints = GetTrianglePoints (context, out geometry);
			Point top = trianglePoints[0];
			// a little aesthetic correction
			Point point = new Point (top.X + 3, top.Y + 1.5f); 
			context.DrawString (_IndexName, "Arial", 7, TextColorProperty, point);
		}
		public Color TextColor {
			get { return (Color)GetValue (TextColorPropertyName); }
			set { SetValue (TextColorPropertyName, value); }
		}
	}
}
