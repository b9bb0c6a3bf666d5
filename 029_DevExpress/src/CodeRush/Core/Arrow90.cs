/*
 * Range adornment with a preset fill color; per text view it wraps Range in an Arrow90DocAdornment
 * and returns its view adornment, null unless that is a CodeViewAdornment.
 */
namespace DevExpress.CodeRush.Core
{
	// Arrow90.cs
	using System;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	public class Arrow90 : SimpleViewAdornment
	{
		public Arrow90()
		{
			this.FillColor = Color.FromArgb(64, 5, 255, 123);
		}

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			Arrow90DocAdornment arrowAdornment = new Arrow90DocAdornment(this.Range);
			return arrowAdornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}

	//
}
