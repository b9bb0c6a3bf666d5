using System.Collections.Generic;
using System.Windows.Forms;
using CR_UnitTestRunner.UI;
using DevExpress.CodeRush.Core.Testing;

namespace DevExpress.CodeRush.UserControls.TestRunner
{
	/// <summary>The tests of the test runner window as a tree: a node per group, under it a node per test with its state.</summary>
	public class TestTreeView : TreeView
	{
		public static string GetText(TestMethod test)
		{
			return string.Format("{0} [{1}]", test.Name, test.Status);
		}
		public void Fill(IEnumerable<TestGroup> groups, TestMethod selected)
		{
			BeginUpdate();
			try
			{
				Nodes.Clear();
				foreach (TestGroup group in groups)
				{
					TreeNode groupNode = Nodes.Add(group.Name);
					foreach (TestMethod test in group.Tests)
						groupNode.Nodes.Add(new TreeNode(GetText(test)) { Tag = test });
					groupNode.Expand();
				}
			}
			finally
			{
				EndUpdate();
			}
			SelectTest(selected);
		}
		public void SelectTest(TestMethod test)
		{
			if (test == null)
				return;
			foreach (TreeNode group in Nodes)
				foreach (TreeNode node in group.Nodes)
					if (Equals(node.Tag, test))
					{
						SelectedNode = node;
						node.EnsureVisible();
						return;
					}
		}
	}
}
