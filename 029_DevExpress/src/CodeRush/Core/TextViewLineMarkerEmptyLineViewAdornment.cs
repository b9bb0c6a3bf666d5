/*
 * Paints its adornment as a rectangle filled with the editor's background color, over the bounds
 * computed for the bound element frame.
 */
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
	public class TextViewLineMarkerEmptyLineViewAdornment : CodeViewAdornment
	{
		public TextViewLineMarkerEmptyLineViewAdornment(string feature, IElementFrame binding) : base (feature, binding) 
		{
		}
		public override void Render(IDrawingSurface context)
		{
			ElementFrameGeometry geometry = CalculateGeometry().ToLocation();
			ViewElementFrameInfo frameInfo = GetViewElementFrameInfo();
			// The editor background color is converted into the drawing library's color type
			// before filling.
			context.DrawRectangle(Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor), Color.Zero, geometry.Bounds);
		}
	}
}
