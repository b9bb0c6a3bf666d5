/*
 * Paints one text field as a rectangle that runs from the start rectangle to the end rectangle of
 * its bound element frame, outlined in the pen color. The field is also filled when it is not
 * active. The constructor registers both colors as named properties from a FieldColorInfo, and
 * PenColor and FillColor read and write them through those names. Render computes the frame
 * geometry, passes it through ToLocation and hands it to RenderField, where IsActive chooses
 * between focused and unfocused painting.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.PlugInCore;

namespace DX_TextFieldEngine
{
	/// <summary>
	/// Objects of this class will be drawed by the TextDocument editor.
	/// </summary>
	public class CRFieldAdornment: VisualObjectAdornment
	{
		/// <summary>
		/// These key strings are the same text that DocumentFieldAdornment passes to GetValue and
		/// SetValue as literals.
		/// </summary>
		public const string FieldFillColorPropertyName = "FillColor";
		public const string FieldColorPropertyName = "PenColor";
		public ColorProperty FieldFillColorProperty;
		public ColorProperty FieldColorProperty;
		private bool _IsActive;
		//--------------------------------------------------------------------------------
		public CRFieldAdornment(string feature, IElementFrame binding, FieldColorInfo info)
			: base(feature, binding) 
		{
			_IsActive = false;
            AssignColorProperties(info);
		}//c'tor
        //--------------------------------------------------------------------------------
        private void AssignColorProperties(FieldColorInfo info)
        {
            // RegisterProperty's result is cast with as, so these fields end up null if it returns
            // anything other than a ColorProperty.
            FieldFillColorProperty = RegisterProperty(FieldFillColorPropertyName, new ColorProperty(info.PlatformFillColor)) as ColorProperty;
            FieldColorProperty = RegisterProperty(FieldColorPropertyName, new ColorProperty(info.PlatformBorderColor)) as ColorProperty;
        }//AssignColorProperties
        //--------------------------------------------------------------------------------
		private void RenderField(IDrawingSurface context, ElementFrameGeometry geometry)
		{
			Rect first = geometry.StartRect;
			Rect last = geometry.EndRect;
			bool paintOneLine = first.Top == last.Top;
			// The rectangle starts at the start rect's top-left, is as wide as the gap between the
			// two left edges and reaches the end rect's bottom; e.g. start at (10,20) and end at
			// (60,35), both 15 high, give width 50, height 35+15-20 = 30, and paintOneLine false
			// because the tops differ.
			Rect fieldRect = new Rect(first.TopLeft,
				new Size
				(
				last.Left - first.Left,
				(last.TopLeft.Y + last.Height) - first.TopLeft.Y
				));
            //
			if (_IsActive)
            {
                // Focused painting uses only the border color; the fill color is passed only in
                // the unfocused branch.
                TextHighlighter.PaintFocused(context, fieldRect, FieldColorProperty, paintOneLine);
            }
			else
            {
                TextHighlighter.PaintUnfocused(context, fieldRect, FieldColorProperty, FieldFillColorProperty, paintOneLine);
            }
		}//RenderField
		//--------------------------------------------------------------------------------
		public override void Render(IDrawingSurface context)
		{
			ElementFrameGeometry geometry = CalculateGeometry();
			geometry = geometry.ToLocation();
			RenderField(context, geometry);
		}
		//--------------------------------------------------------------------------------
		public override bool CheckLineTransformation
		{
			get 
			{
				return true;
			}
		}//CheckLineTransformation
		//--------------------------------------------------------------------------------
		public bool IsActive
		{
			// Read only while painting, so a change takes effect the next time Render runs.
			get { return _IsActive; }
			set { _IsActive = value; }
		}
		//--------------------------------------------------------------------------------
		public Color PenColor
		{
			// The cast assumes the value stored under the registered name is a Color.
			get { return (Color)GetValue(FieldColorPropertyName); }
			set { SetValue(FieldColorPropertyName, value); }
		}
		//--------------------------------------------------------------------------------
		public Color FillColor
		{
			get { return (Color)GetValue(FieldFillColorPropertyName); }
			set { SetValue(FieldFillColorPropertyName, value); }
		}
		//--------------------------------------------------------------------------------
	}//CRFieldAdornment
}
