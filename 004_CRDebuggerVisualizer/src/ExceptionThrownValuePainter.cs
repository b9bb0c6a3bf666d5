/*
 * Paints the marker for a value whose evaluation threw: a filled circle with a cross in it, drawn
 * only when asked. The value border and background are transparent with border opacity 0, so the
 * glyph is all that shows. ReloadColors sets the base colors first and then the circle and cross
 * colors from the options; those two colors do not depend on node state.
 */
using System;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
	{
	class ExceptionThrownValuePainter : BaseValuePainter
		{
		readonly ColorProperty _BackgroundColorProperty;
		readonly ColorProperty _GlyphColorProperty;

		public ExceptionThrownValuePainter()
			{
			_BackgroundColorProperty = new ColorProperty(Color.Zero);
			_GlyphColorProperty = new ColorProperty(Color.Zero);
			}

		/// <summary>
		/// With drawValue false nothing is drawn.
		/// </summary>
		public void DrawExceptionThrownValue(IDrawingSurface context, Rect rectangle, bool drawValue)
			{
			if(drawValue)
				RenderExceptionGlyph(context, rectangle.TopLeft, rectangle.Height);
			}
		/// <summary>
		/// The circle is height by height and starts one unit right of the top-left corner; the
		/// cross is inset by floor(height / 4). For height 14 the inset is 3, and the two strokes
		/// run from (x+4, y+3) to (x+12, y+11) and from (x+4, y+11) to (x+12, y+3).
		/// </summary>
		void RenderExceptionGlyph(IDrawingSurface context, Point topLeft, double height)
		{
			context.DrawEllipse(BackgroundColorProperty, 1d, 
				BackgroundColorProperty, 1d, 
				1d, 
				topLeft.X + 1, 
				topLeft.Y, 
				height, height);
			double offset = Math.Floor(height / 4);
			context.DrawLine(GlyphColorProperty, 1d, 
				new Point(topLeft.X + 1 + offset, topLeft.Y + offset),
				new Point(topLeft.X + 1 + height - offset, topLeft.Y + height - offset)
			);
			context.DrawLine(GlyphColorProperty, 1d, 
				new Point(topLeft.X + 1 + offset, (topLeft.Y + height) - offset),
				new Point(topLeft.X + 1 + height - offset, topLeft.Y + offset)
			);
		}
		public override void ReloadColors(IColorOptions options, ExpressionTreeNodeState state)
			{
			base.ReloadColors(options, state);
			BackgroundColor = GetBackgroundColor(options, state);
			GlyphColor = GetGlyphColor(options, state);
			}
		static Color GetBackgroundColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			return options.ExceptionThrownBackgroundColor;
			}
		static Color GetGlyphColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			return options.ExceptionThrownGlyphColor;
			}
		protected override Color GetValueBackgroundColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			return Constants.TransparentColor;
			}
		protected override Color GetValueBorderColor(IColorOptions options, ExpressionTreeNodeState state)
			{
			return Constants.TransparentColor;
			}
		protected override double GetValueBorderOpacity(IColorOptions options, ExpressionTreeNodeState state)
			{
			return 0;
			}

		public Color BackgroundColor
		{
			get { return _BackgroundColorProperty.Value; }
			set { _BackgroundColorProperty.Value = value; }
		}
		public Color GlyphColor
		{
			get { return _GlyphColorProperty.Value; }
			set { _GlyphColorProperty.Value = value; }
		}

		public ColorProperty BackgroundColorProperty
		{
			get { return _BackgroundColorProperty; }
		}
		public ColorProperty GlyphColorProperty
		{
			get { return _GlyphColorProperty; }
		}
		}
	}
