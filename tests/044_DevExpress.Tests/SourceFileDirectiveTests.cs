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
	}
}
