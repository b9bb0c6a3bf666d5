namespace DevExpress.CodeRush.Core
{
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	/// <summary>
	/// Marks the start of its range as the place where code will be inserted.
	/// </summary>
	public class InsertSymbol : SimpleViewAdornment
	{
		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			InsertSymbolDocAdornment adornment = new InsertSymbolDocAdornment(this.Range);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}
	}
}
