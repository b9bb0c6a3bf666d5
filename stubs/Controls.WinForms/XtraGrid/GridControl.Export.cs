// Stand-in for the control suite's grid (no registry serves the suite): its embedded record
// navigator and its export of the shown rows to an HTML file.
using System.IO;
using System.Net;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	partial class GridControl {
		ControlNavigator embeddedNavigator;

		/// <summary>The navigator the grid shows below its rows when UseEmbeddedNavigator is set.</summary>
		public ControlNavigator EmbeddedNavigator {
			get { return embeddedNavigator ?? (embeddedNavigator = new ControlNavigator()); }
		}

		/// <summary>Writes the shown columns and rows, as the grid shows their text, as an HTML table.</summary>
		public void ExportToHtmlOld(string fileName) {
			using (StreamWriter writer = new StreamWriter(fileName)) {
				writer.WriteLine("<html><body><table border=\"1\">");
				writer.Write("<tr>");
				foreach (DataGridViewColumn column in Columns)
					writer.Write("<th>" + WebUtility.HtmlEncode(column.HeaderText) + "</th>");
				writer.WriteLine("</tr>");
				foreach (DataGridViewRow row in Rows) {
					writer.Write("<tr>");
					foreach (DataGridViewCell cell in row.Cells)
						writer.Write("<td>" + WebUtility.HtmlEncode(System.Convert.ToString(cell.FormattedValue)) + "</td>");
					writer.WriteLine("</tr>");
				}
				writer.WriteLine("</table></body></html>");
			}
		}
	}
}
