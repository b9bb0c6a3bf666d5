using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class SourceFileDirectiveTests
	{
		[Fact]
		public void SourceFileRegions_ListNestedRegionsInOrder()
		{
			RegionDirective outer = new RegionDirective();
			RegionDirective inner = new RegionDirective();
			RegionDirective last = new RegionDirective();
			outer.AddNode(inner);
			RegionDirective root = new RegionDirective();
			root.AddNode(outer);
			root.AddNode(last);
			SourceFile file = new SourceFile("a.cs");
			file.RegionRootNode = root;

			RegionDirectiveCollection regions = file.Regions;

			Assert.Equal(3, regions.Count);
			Assert.Same(outer, regions[0]);
			Assert.Same(inner, regions[1]);
			Assert.Same(last, regions[2]);
			Assert.Empty(file.CompilerDirectives);
		}

		static PrimitiveExpression Literal(string text, int line)
		{
			PrimitiveExpression literal = new PrimitiveExpression(text);
			literal.SetRange(new SourceRange(line, 5, line, 10));
			return literal;
		}

		[Fact]
		public void RangedReparse_ReplacesTheRangesLiterals_AndKeepsTextOrder()
		{
			SourceFile file = new SourceFile("a.cs");
			PrimitiveExpression before = Literal("a", 2), stale = Literal("b", 5), after = Literal("c", 9);
			file.TextStrings = new TextStringCollection { before, stale, after };
			SourceRange range = new SourceRange(4, 1, 6, 1);

			file.InvalidateRange(range);
			PrimitiveExpression reparsed = Literal("d", 5);
			file.TextStrings.Add(reparsed);
			file.RangedParseComplete(range, null);

			Assert.Equal(new object[] { before, reparsed, after }, file.TextStrings.Cast<object>().ToArray());
		}
	}
}
