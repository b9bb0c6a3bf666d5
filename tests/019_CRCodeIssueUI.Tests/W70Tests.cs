using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CR_References;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class W70Tests
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;

		// The References window searches a member's references in its scope and lists them as its tree: each call is a
		// row (with its line) under the type and the member it stands in, and the member's declaration is no row.
		[Fact]
		public void ReferencesWindow_ListsTheReferencesOfAMember() {
			const string code =
				"class Cart {\n" +
				"  int Add(int x) { return x; }\n" +
				"  int Total() {\n" +
				"    return Add(1) + Add(2);\n" +
				"  }\n" +
				"  int Twice() { return Add(3); }\n" +
				"}\n";
			W019cTests.StartEditor();
			// the window's code view takes the editor's font from the IDE's font and colour storage
			CR_DebuggerVisualizer.Tests.FontStorage.Serve();
			try {
				RefactoringTests.Editor.Open("Cart.cs", code);
				SourceFile file = (SourceFile)CodeRush.Documents.ActiveTextDocument.FileNode;
				IElement add = FindMember(file, "Add");
				using (ReferencesWindow window = new ReferencesWindow()) {
					IElementCollection references = new IElementCollection();
					typeof(ReferencesWindow).GetMethod("CollectReferences", Instance, null, new[] { typeof(IElement), typeof(IElement), typeof(IElementCollection) }, null)
						.Invoke(window, new object[] { file, add, references });
					typeof(ReferencesWindow).GetMethod("LoadReferences", Instance).Invoke(window, new object[] { references });

					var tree = (DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList)typeof(ReferencesWindow).GetField("tlReferences", Instance).GetValue(window);
					List<TreeListNode> rows = new List<TreeListNode>();
					Collect(tree.Nodes, rows);
					List<NodeInfo> calls = rows.Select(n => (NodeInfo)n.Tag).Where(info => info.IsReference && info.Line > 2).ToList();
					Assert.Equal(new[] { 4, 4, 6 }, calls.Select(info => info.Line).OrderBy(l => l).ToArray());
					Assert.All(calls, info => Assert.Equal("Add", info.CenterText));
					TreeListNode inTotal = rows.First(n => ((NodeInfo)n.Tag).IsReference && ((NodeInfo)n.Tag).Line == 4);
					Assert.Equal("Total", ((NodeInfo)inTotal.ParentNode.Tag).Element.Name);
					Assert.Equal("Cart", ((NodeInfo)inTotal.ParentNode.ParentNode.Tag).Element.Name);
				}
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		static void Collect(TreeListNodes nodes, List<TreeListNode> into) {
			foreach (TreeListNode node in nodes) {
				into.Add(node);
				Collect(node.Nodes, into);
			}
		}

		static IElement FindMember(LanguageElement parent, string name) {
			foreach (LanguageElement node in parent.Nodes) {
				if (node is Member && node.Name == name)
					return node;
				IElement found = FindMember(node, name);
				if (found != null)
					return found;
			}
			return null;
		}

		// The source tree's flat list walks a parsed file depth first, each node after its parent, with the visibility image
		// of an access-specified element (a private field: 33) and none (-1) for others.
		[Fact]
		public void SourceTree_ListsTheElementsDepthFirstWithTheirVisibilityImages() {
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString("namespace N {\n  class Cart {\n    int count;\n  }\n}\n");
			Type listType = typeof(ReferencesWindow).Assembly.GetType("CR_SourceTree.NodeDataList");
			IList list = (IList)Activator.CreateInstance(listType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { file }, null);
			List<(int id, int parent, string name, int image)> rows = new List<(int, int, string, int)>();
			foreach (object data in list) {
				Type t = data.GetType();
				rows.Add(((int)t.GetProperty("ID").GetValue(data), (int)t.GetProperty("ParentID").GetValue(data),
					((LanguageElement)t.GetProperty("Element").GetValue(data)).Name, (int)t.GetProperty("VisibilityImageIndex").GetValue(data)));
			}
			int ns = rows.FindIndex(r => r.name == "N");
			int cart = rows.FindIndex(r => r.name == "Cart");
			int count = rows.FindIndex(r => r.name == "count");
			Assert.True(ns >= 0 && ns < cart && cart < count);
			Assert.Equal(rows[ns].id, rows[cart].parent);
			Assert.Equal(rows[cart].id, rows[count].parent);
			Assert.Equal(-1, rows[0].parent);
			Assert.Equal(33, rows[count].image);
			Assert.Equal(-1, rows[ns].image);
		}
	}
}
