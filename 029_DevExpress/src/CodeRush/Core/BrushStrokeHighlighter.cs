/*
 * Range highlighter with a preset fill color; per text view it wraps Range in a
 * BrushStrokeDocAdornment and returns that object's view adornment, null unless that is a
 * CodeViewAdornment.
 */
namespace DevExpress.CodeRush.Core
{
	// BrushStrokeHighlighter.cs
	using System;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	public class BrushStrokeHighlighter : SimpleViewAdornment
	{
		public BrushStrokeHighlighter()
		{
			this.FillColor = Color.FromArgb(64, 5, 255, 123);
		}

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			BrushStrokeDocAdornment brushStrokeAdornment = new BrushStrokeDocAdornment(this.Range);
			return brushStrokeAdornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}

	//
}
