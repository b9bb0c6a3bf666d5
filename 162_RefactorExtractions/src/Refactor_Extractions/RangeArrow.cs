using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace Refactor_Extractions
{
	/// <summary>
	/// An arrow in the editor from the end of one range to the start of another (the extract method
	/// preview draws one from a reference outside the selection to the one inside it, and back).
	/// </summary>
	public class RangeArrow : SimpleViewAdornment
	{
		const double DBL_Opacity = 0.5;

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			DocPoint start = new DocPoint(StartRange.End.Line, 0.5f, StartRange.End.Offset, 0f);
			DocPoint end = new DocPoint(EndRange.Start.Line, 0.5f, EndRange.Start.Offset, 0f);
			ArrowDocAdornment adornment = new ArrowDocAdornment(start, end, Color, Color, DBL_Opacity, DBL_Opacity, 0);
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
