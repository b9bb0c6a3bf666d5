using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class BlockRangeTests
	{
		static T At<T>(T element, int startLine, int startOffset, int endLine, int endOffset) where T : LanguageElement
		{
			element.SetRange(startLine, startOffset, endLine, endOffset);
			return element;
		}

		[Fact]
		public void FullBlockRange_AddsDocCommentsTrailingCommentAndAWrappingRegion()
		{
			// 3-5   void First() { }
			// 6     #region Second
			// 7     /// <summary>doc</summary>
			// 9-12  void Second() { }   // trailing
			// 13    #endregion
			// 14-16 void Third() { }
			SourceFile file = new SourceFile("a.cs");
			Class type = At(new Class("C"), 1, 1, 20, 2);
			file.AddNode(type);
			Method first = At(new Method("First"), 3, 5, 5, 6);
			XmlDocComment doc = At(new XmlDocComment(), 7, 5, 7, 30);
			Method second = At(new Method("Second"), 9, 5, 12, 6);
			Comment trailing = At(new Comment(), 12, 8, 12, 19);
			Method third = At(new Method("Third"), 14, 5, 16, 6);
			foreach (LanguageElement node in new LanguageElement[] { first, doc, second, trailing, third })
				type.AddNode(node);
			RegionDirective wrapsSecond = At(new RegionDirective(), 6, 5, 13, 15);
			RegionDirective wrapsAll = At(new RegionDirective(), 2, 1, 19, 15);
			RegionDirective root = new RegionDirective();
			root.AddNode(wrapsAll);
			wrapsAll.AddNode(wrapsSecond);
			file.RegionRootNode = root;

			Assert.Equal(second.Range, second.GetFullBlockRange(BlockElements.None));
			Assert.Equal(new SourceRange(7, 5, 12, 6), second.GetFullBlockRange(BlockElements.Documentation));
			Assert.Equal(new SourceRange(9, 5, 12, 19), second.GetFullBlockRange(BlockElements.FullMethod));
			// only the region that holds Second alone widens it; the one around all members does not
			Assert.Equal(new SourceRange(6, 5, 13, 15), second.GetFullBlockRange(BlockElements.Documentation | BlockElements.FullMethod | BlockElements.Regions));
			Assert.Equal(first.Range, first.GetFullBlockRange(BlockElements.Documentation | BlockElements.Regions));

			LanguageElement firstNode, lastNode;
			second.GetFullBlockNodes(out firstNode, out lastNode);
			Assert.Same(doc, firstNode);
			Assert.Same(second, lastNode);
			Assert.Same(first, second.GetPreviousCodeElementSibling());
		}

		[Fact]
		public void NearestElement_IsTheDeepestThatHoldsTheRange()
		{
			SourceFile file = new SourceFile("c.cs");
			At(file, 1, 1, 30, 1);
			Class type = At(new Class("C"), 1, 1, 20, 2);
			file.AddNode(type);
			Method method = At(new Method("M"), 3, 5, 8, 6);
			type.AddNode(method);

			Assert.Same(method, LanguageElementRestorer.FindElement(file, new SourceRange(5, 9, 5, 12), false));
			Assert.Same(type, LanguageElementRestorer.FindElement(file, new SourceRange(10, 1, 10, 4), false));
			Assert.Null(LanguageElementRestorer.FindElement(file, new SourceRange(5, 9, 5, 12), true));
			Assert.Same(method, LanguageElementRestorer.FindElement(file, new SourceRange(3, 5, 8, 6), true));
			Assert.Null(LanguageElementRestorer.FindElement(file, new SourceRange(25, 1, 40, 1), false));
		}

		[Fact]
		public void CodeNavigation_SkipsCommentsAndFindsTheDocument()
		{
			SourceFile file = new SourceFile("b.cs");
			Class type = At(new Class("C"), 1, 1, 10, 2);
			file.AddNode(type);
			Method first = At(new Method("First"), 2, 5, 3, 6);
			Comment between = At(new Comment(), 4, 5, 4, 15);
			Method second = At(new Method("Second"), 5, 5, 6, 6);
			Comment trailing = At(new Comment(), 7, 5, 7, 15);
			foreach (LanguageElement node in new LanguageElement[] { first, between, second, trailing })
				type.AddNode(node);

			Assert.Same(second, first.GetNextCodeElementSibling());
			Assert.Null(second.GetNextCodeElementSibling());
			Assert.Same(second, type.GetLastCodeChild());
			Assert.Same(file, second.GetParentDocument());
			Assert.True(second.DeclaresIdentifier);
			Assert.False(between.DeclaresIdentifier);
			Assert.True(second.IsVisibleFrom(type));
			Assert.False(type.IsVisibleFrom(second));
		}
	}
}
