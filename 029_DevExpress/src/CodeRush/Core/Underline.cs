namespace DevExpress.CodeRush.Core
{
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	/// <summary>
	/// Underlines its range in the views it is added to.
	/// </summary>
	public class Underline : SimpleViewAdornment
	{
		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			UnderlineDocAdornment adornment = new UnderlineDocAdornment(this.Range);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}
}
