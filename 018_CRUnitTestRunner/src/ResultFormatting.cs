using System.Web;
using System.Web.UI;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// A failed comparison in the results report: the expected value, then the actual one with the pieces that
	/// differ from the expected value in the comparison colour (as the result tool tip marks them).
	/// </summary>
	public class ResultFormatting
	{
		readonly HtmlTextWriter _Writer;
		readonly string _Color;

		public ResultFormatting(HtmlTextWriter writer, string color)
		{
			_Writer = writer;
			_Color = color;
		}

		/// <summary>The values come HTML-encoded; each piece is compared as text and written encoded again.</summary>
		public void Generate(string expected, string actual)
		{
			expected = HttpUtility.HtmlDecode(expected ?? string.Empty);
			actual = HttpUtility.HtmlDecode(actual ?? string.Empty);
			_Writer.Write("Expected: ");
			_Writer.WriteEncodedText(expected);
			_Writer.WriteLine();
			_Writer.Write(" But was: ");
			TestResultControl.CompareExpectedAndWas(expected, actual,
				text => _Writer.WriteEncodedText(text),
				text =>
				{
					_Writer.WriteBeginTag("font");
					_Writer.WriteAttribute("color", _Color);
					_Writer.Write(HtmlTextWriter.TagRightChar);
					_Writer.WriteEncodedText(text);
					_Writer.WriteEndTag("font");
				});
		}
	}
}
