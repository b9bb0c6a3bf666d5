using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace Refactor_Extractions
{
	/// <summary>
	/// An arrow in the editor between two ranges (the extract method preview draws one from a
	/// reference outside the selection to the one inside it, and back), drawn by the core's range
	/// arrow adornment.
	/// </summary>
	public class RangeArrow : SimpleViewAdornment
	{
		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			RangeArrowDocAdornment adornment = new RangeArrowDocAdornment(StartRange, EndRange, Color);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}

		public SourceRange StartRange { get; set; }
		public SourceRange EndRange { get; set; }
		public Color Color
		{
			get { return FillColor; }
			set { FillColor = value; }
		}
	}
}
