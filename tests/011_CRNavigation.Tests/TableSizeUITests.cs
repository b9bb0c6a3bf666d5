using System.Reflection;
using System.Windows.Forms;
using CR_TableSizeUI;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_Navigation.Tests
{
	/// <summary>The table picker of CR_TableSizeUI, driven by the keys its shortcut hints list.</summary>
	public class TableSizeUITests
	{
		static void Press(FrmTableUI form, Keys keys)
		{
			Message message = new Message();
			object[] args = { message, keys };
			Assert.True((bool)typeof(FrmTableUI).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args));
		}

		[Fact]
		public void InsertingColumns_ArrowsMoveTheInsertionPoint_ShiftArrowsChangeTheCount_EnterAccepts()
		{
			using (FrmTableUI form = new FrmTableUI())
			{
				// a grid of 3 columns, one column to insert before the second, as the plug-in sets it up
				form.SetColumnInsertionPoint(1, 1);
				form.SetDimensionsAndMode(3 + 1, 2, TableMode.InsertingColumn);

				Press(form, Keys.Right);
				Press(form, Keys.Right);
				Press(form, Keys.Right);
				Assert.Equal(3, form.ColumnInsertionPoint);
				Press(form, Keys.Shift | Keys.Right);
				Press(form, Keys.Left);
				Assert.Equal(2, form.ColumnInsertionPoint);
				Assert.Equal(2, form.NumColumnsToInsert);
				Assert.Equal(5, form.NumColumns);
				Press(form, Keys.Enter);
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
		}
	}
}
