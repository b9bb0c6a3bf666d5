/*
 * Range adornment with a preset fill color; per text view it wraps Range in an
 * Arrow180DocAdornment and returns its view adornment, null unless that is a CodeViewAdornment.
 */
namespace DevExpress.CodeRush.Core
{
	// Arrow180.cs
	using System;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	public class Arrow180 : SimpleViewAdornment
	{
		public Arrow180()
		{
			this.FillColor = Color.FromArgb(64, 5, 255, 123);
		}

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			Arrow180DocAdornment arrowAdornment = new Arrow180DocAdornment(this.Range);
			return arrowAdornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}

	//
}
