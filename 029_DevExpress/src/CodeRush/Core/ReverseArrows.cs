namespace DevExpress.CodeRush.Core
{
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	/// <summary>
	/// Two opposed arrows at the start of its range, showing that two pieces of code trade places.
	/// </summary>
	public class ReverseArrows : SimpleViewAdornment
	{
		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			ReverseArrowsDocAdornment adornment = new ReverseArrowsDocAdornment(this.Range);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}
}
