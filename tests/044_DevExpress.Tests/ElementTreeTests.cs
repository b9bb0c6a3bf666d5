using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	/// <summary>An element of a given kind, for building trees; members (kind Method) report IsMember.</summary>
	class Node : LanguageElement
	{
		readonly LanguageElementType _Kind;
		public Node(LanguageElementType kind, string name)
		{
			_Kind = kind;
			Name = name;
		}
		public override LanguageElementType ElementType { get { return _Kind; } }
		public override bool IsMember { get { return _Kind == LanguageElementType.Method; } }
	}

	public class ElementTreeTests
	{
		// file > namespace N > class C > method M (detail: parameter p; body: statements s1, s2)
		static SourceFile BuildTree(out Node ns, out Node cls, out Node method, out Node param, out Node s1, out Node s2)
		{
			SourceFile file = new SourceFile("/src/a.cs");
			ns = new Node(LanguageElementType.Namespace, "N");
			cls = new Node(LanguageElementType.Class, "C");
			method = new Node(LanguageElementType.Method, "M");
			param = new Node(LanguageElementType.Parameter, "p");
			s1 = new Node(LanguageElementType.Return, "s1");
			s2 = new Node(LanguageElementType.Return, "s2");
			file.AddNode(ns);
			ns.AddNode(cls);
			cls.AddNode(method);
			method.AddDetailNode(param);
			method.AddNode(s1);
			method.AddNode(s2);
			return file;
		}

		[Fact]
		public void AddNode_LinksParentAndChildren()
		{
			Node ns, cls, method, param, s1, s2;
			SourceFile file = BuildTree(out ns, out cls, out method, out param, out s1, out s2);

			Assert.Same(method, s1.Parent);
			Assert.Same(method, ((IElement)param).Parent);
			Assert.True(param.IsDetailNode);
			Assert.False(s1.IsDetailNode);
			Assert.Same(s2, s1.NextSibling);
			Assert.Null(s2.NextSibling);
			Assert.Null(param.NextSibling);
			Assert.Equal(new IElement[] { param, s1, s2 }, ((IElement)method).Children.ToArray());
			Assert.Same(file, s2.FileNode);
			Assert.Same(cls, s1.GetParent(LanguageElementType.Class, LanguageElementType.Struct));
			Assert.Same(method, ((IElement)s1).ParentMethodOrAccessor);
			Assert.True(s1.IsParentedBy(ns));
			Assert.False(ns.IsParentedBy(s1));
			// The file does not add to the full name.
			Assert.Equal("N.C.M", method.FullName);
			Assert.Same(s2, ns.FindChildByName("s2"));
			Assert.Same(param, ns.FindChildByName("p"));
			Assert.Same(NodeList.Empty, s1.Nodes);
		}

		[Fact]
		public void GetChildAt_FindsTheInnermostDescendant_AndIndexItsPlace()
		{
			Node ns, cls, method, param, s1, s2;
			SourceFile file = BuildTree(out ns, out cls, out method, out param, out s1, out s2);
			file.SetRange(new SourceRange(1, 1, 20, 1));
			ns.SetRange(new SourceRange(2, 1, 19, 2));
			cls.SetRange(new SourceRange(3, 1, 18, 2));
			method.SetRange(new SourceRange(4, 1, 17, 2));
			param.SetRange(new SourceRange(4, 10, 4, 15));
			s1.SetRange(new SourceRange(5, 1, 5, 10));
			s2.SetRange(new SourceRange(6, 1, 6, 10));

			Assert.Same(s2, file.GetChildAt(6, 3));
			Assert.Same(param, file.GetChildAt(new SourcePoint(4, 12)));
			// A point in the method but in no child gives the method; one outside every child gives null.
			Assert.Same(method, file.GetChildAt(10, 1));
			Assert.Null(ns.GetChildAt(2, 1));
			Assert.Equal(1, s2.Index);
			Assert.Equal(0, param.Index);
			Assert.Equal(-1, file.Index);
		}

		[Fact]
		public void CleanUpOwnedReferences_DetachesTheWholeSubtree()
		{
			Node ns, cls, method, param, s1, s2;
			SourceFile file = BuildTree(out ns, out cls, out method, out param, out s1, out s2);
			file.CleanUpOwnedReferences();
			Assert.Equal(0, file.NodeCount);
			Assert.Null(ns.Parent);
			Assert.Null(s1.Parent);
			Assert.Null(((IElement)param).Parent);
			Assert.Equal(0, method.NodeCount);
		}

		[Fact]
		public void ReplaceAndRemoveChildElement_MoveTheLinks()
		{
			Node ns, cls, method, param, s1, s2;
			BuildTree(out ns, out cls, out method, out param, out s1, out s2);
			Node replacement = new Node(LanguageElementType.Throw, "t");
			Node newParam = new Node(LanguageElementType.Parameter, "q");

			LanguageElement.ReplaceChildElement(s1, replacement);
			LanguageElement.ReplaceChildElement(param, newParam);

			Assert.Equal(new object[] { replacement, s2 }, method.Nodes.ToArray());
			Assert.Same(method, replacement.Parent);
			Assert.Null(s1.Parent);
			Assert.True(newParam.IsDetailNode);
			Assert.Null(param.Parent);

			LanguageElement.RemoveChildElement(replacement);
			Assert.Equal(new object[] { s2 }, method.Nodes.ToArray());
			Assert.Null(replacement.Parent);
			Assert.Null(s2.PreviousSibling);

			// An element without a parent is left alone.
			LanguageElement.ReplaceChildElement(s1, new Node(LanguageElementType.Return, "x"));
			Assert.Equal(1, method.NodeCount);
		}

		[Fact]
		public void Clone_IsIndependentOfItsSource()
		{
			Node ns, cls, method, param, s1, s2;
			BuildTree(out ns, out cls, out method, out param, out s1, out s2);
			method.SetRange(new SourceRange(3, 5, 8, 6));

			Node copy = (Node)method.Clone();

			Assert.Null(copy.Parent);
			Assert.Equal("M", copy.Name);
			Assert.Equal(method.Range, copy.Range);
			Assert.Equal(2, copy.NodeCount);
			Assert.Equal(1, copy.DetailNodeCount);
			LanguageElement copiedStatement = (LanguageElement)copy.Nodes[0];
			Assert.NotSame(s1, copiedStatement);
			Assert.Same(copy, copiedStatement.Parent);
			Assert.Equal("s1", copiedStatement.Name);

			copy.Name = "Renamed";
			copy.RemoveNode(copiedStatement);
			((LanguageElement)copy.DetailNodes[0]).Name = "q";
			Assert.Equal("M", method.Name);
			Assert.Equal(2, method.NodeCount);
			Assert.Equal("p", param.Name);
			Assert.Same(method, s1.Parent);

			ElementCloneOptions withoutNodes = new ElementCloneOptions();
			withoutNodes.CloneNodes = false;
			Node bare = (Node)method.Clone(withoutNodes);
			Assert.Equal(0, bare.NodeCount);
			Assert.Equal(1, bare.DetailNodeCount);

			// Down to members: the class keeps its method, the method loses its body.
			ElementCloneOptions upToMembers = new ElementCloneOptions();
			upToMembers.CloneUpToMembers = true;
			Node classCopy = (Node)cls.Clone(upToMembers);
			Node methodCopy = (Node)classCopy.Nodes[0];
			Assert.Equal("M", methodCopy.Name);
			Assert.Equal(0, methodCopy.NodeCount);
			Assert.Equal(1, methodCopy.DetailNodeCount);
		}

		class CollectingVisitor : IElementVisitor
		{
			public readonly List<string> Names = new List<string>();
			public void Visit(IElement element)
			{
				Names.Add(element.Name);
				element.Accept(this);
			}
		}

		[Fact]
		public void Visitor_ReachesEveryNode()
		{
			Node ns, cls, method, param, s1, s2;
			SourceFile file = BuildTree(out ns, out cls, out method, out param, out s1, out s2);
			CollectingVisitor visitor = new CollectingVisitor();

			file.Accept(visitor);

			Assert.Equal(new[] { "N", "C", "M", "p", "s1", "s2" }, visitor.Names);
		}
			class SkipMethods : ElementFilterBase
		{
			public override bool Apply(IElement element) { return element.ElementType != LanguageElementType.Class; }
			public override bool SkipChildren(IElement element) { return element.ElementType == LanguageElementType.Method; }
		}

		[Fact]
		public void ElementEnumerable_WalksTheSubtree_AsTheFilterAsks()
		{
			Node ns, cls, method, param, s1, s2;
			SourceFile file = BuildTree(out ns, out cls, out method, out param, out s1, out s2);

			Assert.Equal(new object[] { s1, s2 }, Walk(new ElementEnumerable(file, LanguageElementType.Return, true)));
			Assert.Empty(Walk(new ElementEnumerable(file, LanguageElementType.Return)));
			Assert.Equal(new object[] { ns }, Walk(new ElementEnumerable(file)));
			Assert.Equal(new object[] { param, s1, s2 }, Walk(new ElementEnumerable(method, typeof(Node), false)));
			// The class is not returned but searched; the method is returned but not searched.
			Assert.Equal(new object[] { ns, method }, Walk(new ElementEnumerable(file, new SkipMethods(), true)));
		}
		static List<object> Walk(System.Collections.IEnumerable elements)
		{
			List<object> result = new List<object>();
			foreach (object element in elements)
				result.Add(element);
			return result;
		}
	}
}
