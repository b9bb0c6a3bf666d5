using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CR_DuplicateCodeUI;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.StandAlone.CodeAnalysis;
using Xunit;

namespace CR_DuplicateCodeUI.Tests {
	public class TreeListBuilderTests {
		static string SampleSolution {
			get {
				DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				while (!Directory.Exists(Path.Combine(directory.FullName, "099_DuplicateCodeApp")))
					directory = directory.Parent;
				return Path.Combine(directory.FullName, "099_DuplicateCodeApp", "sample", "Sample.sln");
			}
		}

		[Fact]
		public void WithFilesShownTheDuplicateIsListedUnderEachOfItsFiles() {
			StandAloneDuplicateCodeAnalysisEngine engine = new StandAloneDuplicateCodeAnalysisEngine();
			engine.Start();
			try {
				SolutionElement solution = new FileSolutionInfo(SampleSolution).Load(null);
				DuplicateCodeSearchTaskResult result = null;
				engine.SearchForDuplicateCode(solution, null, found => result = found);
				using (Form form = new Form()) {
					TreeList list = new TreeList();
					list.Columns.Add();
					form.Controls.Add(list);
					form.Show();
					DuplicateCodeUITreeListBuilder builder = new DuplicateCodeUITreeListBuilder(null, list, null);
					bool done = false;
					builder.Stopped += delegate { done = true; };
					builder.DisplayClusters(solution, result.Clusters, ClusterDisplayFlags.ShowFiles);
					Stopwatch watch = Stopwatch.StartNew();
					while (!done && watch.Elapsed < TimeSpan.FromSeconds(30))
						Application.DoEvents();

					Assert.Equal(new[] { "InvoicePrinter.cs", "ReceiptPrinter.cs" },
						list.Nodes.Cast<TreeListNode>().Select(n => ((FileTreeListNodeTag)n.Tag).DisplayText).OrderBy(name => name));
					foreach (TreeListNode fileNode in list.Nodes) {
						TreeListNode clusterNode = Assert.Single(fileNode.Nodes.Cast<TreeListNode>());
						Assert.IsType<DuplicateCodeClusterTreeListNodeTag>(clusterNode.Tag);
						Assert.Equal(2, clusterNode.Nodes.Cast<TreeListNode>().Count(n => n.Tag is DuplicateCodeItemTreeListNodeTag));
					}
				}
			}
			finally {
				engine.Stop();
			}
		}

		[Fact]
		public void AFileInASiblingFolderOfTheProjectShowsNoSubfolder() {
			string root = Path.GetTempPath();
			DuplicateCodeItem item = new DuplicateCodeItem {
				FilePath = Path.Combine(root, "App.Tests", "Printer.cs"),
				ProjectPath = Path.Combine(root, "App", "App.csproj"),
				Range = new SourceRange(3, 1, 5, 2)
			};
			DuplicateCodeItemTreeListNodeTag tag = new DuplicateCodeUITreeListBuilder(null, new TreeList(), null).CreateDuplicateCodeItemTreeListNodeTag(null, null, item);

			Assert.Equal("Printer.cs [" + item.Range + "]", tag.DisplayText);
		}
	}
}
