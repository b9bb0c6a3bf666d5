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
	public class SourceTreeTests
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic;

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
