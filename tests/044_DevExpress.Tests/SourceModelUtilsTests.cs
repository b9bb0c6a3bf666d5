using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class SourceModelUtilsTests
	{
		static T At<T>(T element, int startLine, int startOffset, int endLine, int endOffset) where T : LanguageElement
		{
			element.SetRange(startLine, startOffset, endLine, endOffset);
			return element;
		}

		[Fact]
		public void CommonParent_IsAStrictAncestorUnlessTheNodesCount()
		{
			// namespace N { class C { void M() { a; b; } } }
			SourceFile file = new SourceFile("c.cs");
			Namespace ns = new Namespace("N");
			Class type = new Class("C");
			Method method = new Method("M");
			ElementReferenceExpression a = new ElementReferenceExpression("a");
			ElementReferenceExpression b = new ElementReferenceExpression("b");
			file.AddNode(ns);
			ns.AddNode(type);
			type.AddNode(method);
			method.AddNode(a);
			method.AddNode(b);

			Assert.Same(method, SourceModelUtils.GetCommonParent(a, b));
			Assert.Same(type, SourceModelUtils.GetCommonParent(method, a));
			Assert.Same(method, SourceModelUtils.GetCommonParent(method, a, true));
			Assert.Same(a, SourceModelUtils.GetCommonParent(a, a, true));
			Assert.Null(SourceModelUtils.GetCommonParent(a, new Method("Other"), true));

			Assert.Same(type, SourceModelUtils.FindTypeOrNamespaceByLocation(file, "N.C", true));
			Assert.Null(SourceModelUtils.FindTypeOrNamespaceByLocation(file, "n.c", true));
			Assert.Same(ns, SourceModelUtils.FindNamespaceByLocation(file, "n"));
			Assert.Same(type, SourceModelUtils.FindElementByLocation(new LanguageElementCollection(ns.Nodes), "N.C", true));
		}

		[Fact]
		public void CollectAssignments_FindsUnqualifiedAssignmentsToTheLocalInOrder()
		{
			// void M() { int x; x = 1; this.x = 2; y = 3; x = 4; }
			Class type = At(new Class("C"), 1, 1, 10, 2);
			Method method = At(new Method("M"), 2, 1, 9, 2);
			type.AddNode(method);
			Variable x = At(new Variable("int", "x"), 3, 1, 3, 7);
			Assignment first = At(new Assignment(new ElementReferenceExpression("x"), new PrimitiveExpression("1")), 4, 1, 4, 7);
			Assignment qualified = At(new Assignment(new ElementReferenceExpression(new ThisReferenceExpression(), "x", SourceRange.Empty), new PrimitiveExpression("2")), 5, 1, 5, 12);
			Assignment other = At(new Assignment(new ElementReferenceExpression("y"), new PrimitiveExpression("3")), 6, 1, 6, 7);
			Assignment last = At(new Assignment(new ElementReferenceExpression("x"), new PrimitiveExpression("4")), 7, 1, 7, 7);
			foreach (LanguageElement node in new LanguageElement[] { x, first, qualified, other, last })
				method.AddNode(node);

			ArrayList assignments = SourceModelUtils.CollectAssignments(x);
			Assert.Equal(new object[] { first, last }, assignments.ToArray());
			Assert.Equal(new LanguageElement[] { x }, method.AllVariables.ToArray());
		}

		[Fact]
		public void DocumentationTarget_IsTheEnclosingMemberOrType()
		{
			Class type = new Class("C");
			Method method = new Method("M");
			Variable field = new Variable("int", "f");
			Variable local = new Variable("int", "l");
			Param parameter = new Param("int", "p");
			type.AddNode(field);
			type.AddNode(method);
			method.AddNode(local);
			method.AddDetailNode(parameter);

			Assert.True(type.CanBeDocumented);
			Assert.True(field.CanBeDocumented);
			Assert.False(local.CanBeDocumented);
			Assert.False(parameter.CanBeDocumented);
			Assert.Same(method, local.GetElementThatCanBeDocumented());
			Assert.Same(method, parameter.GetElementThatCanBeDocumented());
		}

		[Fact]
		public void GetByLevel_WalksTheQualifierChain()
		{
			// this.a.b
			ThisReferenceExpression self = new ThisReferenceExpression();
			ElementReferenceExpression a = new ElementReferenceExpression(self, "a", SourceRange.Empty);
			ElementReferenceExpression b = new ElementReferenceExpression(a, "b", SourceRange.Empty);

			Assert.Equal(3, b.Level);
			Assert.Same(self, b.GetByLevel(1));
			Assert.Same(a, b.GetByLevel(2));
			Assert.Same(b, b.GetByLevel(3));
			Assert.Null(a.GetByLevel(3));
		}

		[Fact]
		public void Characteristics_TellInstanceFromStaticAndConstructors()
		{
			Method instance = new Method("M");
			Method shared = new Method("S");
			shared.IsStatic = true;
			Method constructor = new Method("C");
			constructor.MethodType = MethodTypeEnum.Constructor;

			Assert.True(instance.HasCharacteristics(MethodCharacteristics.IsInstanceMethod));
			Assert.False(shared.HasCharacteristics(MethodCharacteristics.IsInstanceMethod));
			Assert.True(constructor.HasCharacteristics(MethodCharacteristics.Abstract | MethodCharacteristics.Constructor));
			Assert.False(instance.HasCharacteristics(MethodCharacteristics.Constructor | MethodCharacteristics.Destructor));
		}

		[Fact]
		public void BoundRegions_MoveWithTheEditsTheFileFollows()
		{
			DocumentHistory history = new DocumentHistory();
			SourceFile file = new SourceFile("d.cs");
			RegionDirective root = new RegionDirective();
			RegionDirective region = At(new RegionDirective(), 5, 1, 9, 11);
			root.AddNode(region);
			file.RegionRootNode = root;
			file.SetHistory(history.Branch());
			file.BindAdditionalElementsToCode(null);

			history.Insert(new SourceRange(2, 1, 4, 1));

			Assert.Equal(new SourceRange(7, 1, 11, 11), region.Range);
		}
	}
}
