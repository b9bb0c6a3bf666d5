using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CR_DuplicateCodeUI;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;

namespace DuplicateCodeApp.Tests {
	public class WindowTests {
		internal static string SampleSolution {
			get {
				DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				while (!Directory.Exists(Path.Combine(directory.FullName, "099_DuplicateCodeApp")))
					directory = directory.Parent;
				return Path.Combine(directory.FullName, "099_DuplicateCodeApp", "sample", "Sample.sln");
			}
		}
		static IEnumerable<Control> Descendants(Control control) {
			foreach (Control child in control.Controls) {
				yield return child;
				foreach (Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		[Fact]
		public void OpenedOnTheSampleSolutionTheWindowListsItsDuplicate() {
			using (frmMain window = new frmMain()) {
				window.Show();
				window.OpenSolution(SampleSolution);
				DuplicateCodeUIControl view = Descendants(window).OfType<DuplicateCodeUIControl>().Single();
				TreeList list = Descendants(view).OfType<TreeList>().Single();
				// The list is filled on the view's builder thread; the window closes once it is done.
				FieldInfo builderField = typeof(DuplicateCodeUIControl).GetField("_Builder", BindingFlags.NonPublic | BindingFlags.Instance);
				Stopwatch watch = Stopwatch.StartNew();
				while ((list.Nodes.Count == 0 || ((DuplicateCodeUITreeListBuilder)builderField.GetValue(view)).IsLoadingData()) && watch.Elapsed < TimeSpan.FromSeconds(60))
					Application.DoEvents();

				TreeListNode node = Assert.Single(list.Nodes.Cast<TreeListNode>());
				DuplicateCodeClusterTreeListNodeTag cluster = Assert.IsType<DuplicateCodeClusterTreeListNodeTag>(node.Tag);
				Assert.Equal(new[] { "InvoicePrinter.cs", "ReceiptPrinter.cs" },
					cluster.DuplicateCodeCluster.Duplicates.Select(d => Path.GetFileName(d.FilePath)).OrderBy(f => f));
				window.Close();
			}
		}
	}
}
