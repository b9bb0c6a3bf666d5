using System.Drawing;
using System.Windows.Forms;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
	/// <summary>
	/// The popup of a sorting rule in the group editor (frmGroupProperties): its order (ascending or
	/// descending) and where the members it can't compare go (up or down).
	/// </summary>
	public class SortingControl : UserControl
	{
		readonly RadioButton _Ascending = new RadioButton { Text = "Ascending", Location = new Point(8, 18), AutoSize = true };
		readonly RadioButton _Descending = new RadioButton { Text = "Descending", Location = new Point(8, 40), AutoSize = true, Checked = true };
		readonly RadioButton _Up = new RadioButton { Text = "Up", Location = new Point(8, 18), AutoSize = true };
		readonly RadioButton _Down = new RadioButton { Text = "Down", Location = new Point(8, 40), AutoSize = true, Checked = true };

		public SortingControl()
		{
			GroupBox order = new GroupBox { Text = "Order", Location = new Point(0, 0), Size = new Size(130, 66) };
			order.Controls.AddRange(new Control[] { _Ascending, _Descending });
			GroupBox unsorted = new GroupBox { Text = "Not sorted position", Location = new Point(136, 0), Size = new Size(140, 66) };
			unsorted.Controls.AddRange(new Control[] { _Up, _Down });
			Controls.AddRange(new Control[] { order, unsorted });
		}

		/// <summary>The rule sorts ascending.</summary>
		public bool Asceding
		{
			get { return _Ascending.Checked; }
			set { _Ascending.Checked = value; _Descending.Checked = !value; }
		}

		/// <summary>The members the rule can't compare go up.</summary>
		public bool UnsortedToUp
		{
			get { return _Up.Checked; }
			set { _Up.Checked = value; _Down.Checked = !value; }
		}
	}
}
