/*
 * Draws a vertical marker at the left edge of the bound frame's start rectangle. From the
 * rectangle's vertical middle a light stem runs each way and ends in a chevron: a dark V, with a
 * lighter V inside it that starts one unit further along and is one unit narrower. The light and
 * dark colors are registered from FieldColorInfo's target-light and border colors. Render computes
 * and converts the geometry, RenderTargetField sizes the parts from the start rectangle, and
 * DrawHalfTarget runs with direction 1 and then -1 to mirror the two halves.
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
	public class CRFieldTargetAdornment: VisualObjectAdornment
	{
		public const string FieldTargetLightColorPropertyName = "LightColor";
		/// <summary>
		/// The dark color is registered under the key "FillColor" although it is initialised from
		/// the border color, and DocumentFieldTargetAdornment.DarkColor writes that same key.
		/// </summary>
		public const string FieldTargetDarkColorPropertyName = "FillColor";
		public ColorProperty FieldTargetLightColorProperty;
		public ColorProperty FieldTargetDarkColorProperty;
        //--------------------------------------------------------------------------------
		public CRFieldTargetAdornment(string feature, IElementFrame binding, FieldColorInfo info)
			: base(feature, binding) 
		{
            AssignColorProperties(info);
		}//c'tor
        //--------------------------------------------------------------------------------
        private void AssignColorProperties(FieldColorInfo info)
        {
            FieldTargetLightColorProperty = RegisterProperty(FieldTargetLightColorPropertyName, new ColorProperty(info.PlatformTargetLightColor)) as ColorProperty;
            FieldTargetDarkColorProperty = RegisterProperty(FieldTargetDarkColorPropertyName, new ColorProperty(info.PlatformBorderColor)) as ColorProperty;
        }//AssignColorProperties
        //--------------------------------------------------------------------------------
		private void DrawHalfTarget(IDrawingSurface context, double x, double y, double segmentHeight, double vHalfWidth, int direction)
		{
			// Every y coordinate is y plus a distance times direction, so direction 1 and -1 draw
			// mirror images; a null context draws nothing.
			if(context == null) 
				return;
			context.DrawLine(FieldTargetLightColorProperty,
				new Point(x, y + 1 * direction),
				new Point(x, y + segmentHeight * direction));
			// The chevron's apex sits two units past the point where the stem ends, which leaves a
			// one-unit gap between them.
			double offset = y + (segmentHeight + 2) * direction;
			double drawPosY = offset + (vHalfWidth * direction);
			context.DrawLine(FieldTargetDarkColorProperty,
				new Point(x, offset),
				new Point(x - vHalfWidth, drawPosY));
			context.DrawLine(FieldTargetDarkColorProperty,
				new Point(x, offset),
				new Point(x + vHalfWidth, drawPosY));
			offset = offset + 1 * direction;
			// vHalfWidth is a by-value parameter, so this decrement narrows only the inner light V
			// and leaves the second DrawHalfTarget call unaffected; the inner arms end at the same
			// drawPosY as the dark ones.
			vHalfWidth--;
			context.DrawLine(FieldTargetLightColorProperty,
				new Point(x, offset),
				new Point(x - vHalfWidth, drawPosY));
			context.DrawLine(FieldTargetLightColorProperty,
				new Point(x, offset),
				new Point(x + vHalfWidth, drawPosY));
		}//DrawHalfTarget
		//--------------------------------------------------------------------------------
		private void RenderTargetField(IDrawingSurface context, ElementFrameGeometry geometry)
		{
			Rect bounds = geometry.StartRect;
			double x = bounds.Left;
			// y is the rect's vertical middle, so both arms start there and point to
			// the top and bottom edges.
			double y = bounds.Top + bounds.Height / 2;
			double segmentHeight = bounds.Height / 4;
			double fullHeight = bounds.Height / 2;
            double vHalfWidth = (bounds.Width / 3);
            // The clamp keeps segmentHeight + 2 + vHalfWidth at least one unit below half the
            // height, so each tip stays inside the rect; e.g. height 16 and width 9 give
            // segmentHeight 4 and vHalfWidth 3, the clamp cuts segmentHeight to 2, and the lower
            // tip lands at top+15.
            if (segmentHeight > fullHeight - vHalfWidth - 3)
                segmentHeight = fullHeight - vHalfWidth - 3;
            DrawHalfTarget(context, x, y, segmentHeight, vHalfWidth, 1);
            DrawHalfTarget(context, x, y, segmentHeight, vHalfWidth, -1);
		}//RenderTargetField
		//--------------------------------------------------------------------------------
		public override void Render(IDrawingSurface context)
		{
			ElementFrameGeometry geometry = CalculateGeometry();
			geometry = geometry.ToLocation();
			RenderTargetField(context, geometry);
		}//Render
		//--------------------------------------------------------------------------------
		public override bool CheckLineTransformation
		{
			get 
			{
				return true;
			}
		}//CheckLineTransformation
		//--------------------------------------------------------------------------------
		public Color LightColor
		{
			get { return (Color)GetValue(FieldTargetLightColorPropertyName); }
			set { SetValue(FieldTargetLightColorPropertyName, value); }
		}
		//--------------------------------------------------------------------------------
		public Color FillColor
		{
			get { return (Color)GetValue(FieldTargetDarkColorPropertyName); }
			set { SetValue(FieldTargetDarkColorPropertyName, value); }
		}
		//--------------------------------------------------------------------------------
	}//CRFieldTargetAdornment
}
