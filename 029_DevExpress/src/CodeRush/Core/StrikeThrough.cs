namespace DevExpress.CodeRush.Core
{
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	/// <summary>
	/// Strikes through its range in the views it is added to.
	/// </summary>
	public class StrikeThrough : SimpleViewAdornment
	{
		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			StrikeThroughDocAdornment adornment = new StrikeThroughDocAdornment(this.Range);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}
}
