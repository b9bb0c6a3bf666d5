using System.Reflection;
using CR_TableSizeUI;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Action = DevExpress.CodeRush.Core.Action;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The table picker's cell navigation (CR_TableSizeUI), run on an HTML page open in the editor.</summary>
	public class TableCellNavigationTests
	{
		static bool _HtmlStarted;

		static void Run(TableSizeUIPlugIn plugIn, string field)
		{
			((Action)typeof(TableSizeUIPlugIn).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn)).DoExecute();
		}

		[Fact]
		public void TableCellNextAndPrevious_SelectTheContentOfTheNextAndThePreviousCell_InTheOrderTheyAreWritten()
		{
			EditorDocument code = NavigationEditor.Document;
			if (!_HtmlStarted)
				new BradaLor.HtmlLanguagePlugin();
			_HtmlStarted = true;
			EditorDocument page = Editor.Open("Table.html", "<table>\n<tr><td>a</td><td>b</td></tr>\n<tr><td>c</td><td>d</td></tr>\n</table>", "HTML");
			try
			{
				TableSizeUIPlugIn plugIn = new TableSizeUIPlugIn();
				page.SetCaret(2, 9);
				Run(plugIn, "actTableCellNext");
				Assert.Equal("b", CodeRush.Selection.Text);
				// the cell's content selected: cell navigation goes on
				Assert.Equal(ContextResult.Satisfied, CodeRush.Context.Satisfied(@"Editor\Selection\Cell Navigation Available"));
				// past the last cell of a row: the first of the next row
				Run(plugIn, "actTableCellNext");
				Assert.Equal("c", CodeRush.Selection.Text);
				Run(plugIn, "actTableCellPrevious");
				Assert.Equal("b", CodeRush.Selection.Text);
			}
			finally
			{
				Editor.Activate(code);
			}
		}
	}
}
