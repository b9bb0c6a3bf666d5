/*
 * Range adornment with a preset fill color; per text view it wraps Range in an
 * Arrow135DocAdornment and returns its view adornment, null unless that is a CodeViewAdornment.
 */
namespace DevExpress.CodeRush.Core
{
	// Arrow135.cs
	using System;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	public class Arrow135 : SimpleViewAdornment
	{
		public Arrow135()
		{
			this.FillColor = Color.FromArgb(64, 5, 255, 123);
		}

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			Arrow135DocAdornment arrowAdornment = new Arrow135DocAdornment(this.Range);
			return arrowAdornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}

	//
}
