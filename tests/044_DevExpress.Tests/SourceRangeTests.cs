using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class SourceRangeTests
	{
		[Fact]
		public void Contains_IncludesBothEnds_AndWorksOnReversedRanges()
		{
			SourceRange range = new SourceRange(2, 5, 4, 3);
			Assert.True(range.Contains(new SourcePoint(2, 5)));
			Assert.True(range.Contains(new SourcePoint(4, 3)));
			Assert.True(range.Contains(3, 100));
			Assert.False(range.Contains(new SourcePoint(2, 4)));
			Assert.False(range.Contains(4, 4));
			Assert.True(range.Contains(new SourceRange(2, 6, 4, 1)));
			Assert.False(range.Contains(new SourceRange(1, 1, 3, 1)));

			SourceRange reversed = new SourceRange(new SourcePoint(4, 3), new SourcePoint(2, 5));
			Assert.Equal(new SourcePoint(2, 5), reversed.Top);
			Assert.True(reversed.Contains(3, 1));
			Assert.True(range.IntersectsWith(new SourceRange(4, 3, 9, 9)));
			Assert.False(range.IntersectsWith(new SourceRange(4, 4, 9, 9)));
		}

		[Fact]
		public void Union_CoversBoth_AndIgnoresEmpty()
		{
			SourceRange first = new SourceRange(5, 1, 6, 10);
			SourceRange second = new SourceRange(2, 3, 5, 4);
			Assert.Equal(new SourceRange(2, 3, 6, 10), SourceRange.Union(first, second));
			Assert.Equal(first, SourceRange.Union(first, SourceRange.Empty));
			Assert.Equal(first, SourceRange.Union(SourceRange.Empty, first));
			Assert.True(SourceRange.Empty.IsEmpty);
			Assert.True(SourcePoint.Empty.IsEmpty);
			Assert.Equal(5, SourceRange.Union(first, second).LineCount);
		}

		[Fact]
		public void Ranges_MoveWithEdits()
		{
			// Two lines inserted at (3,4), ending at (5,2): the text after the insertion point follows it.
			SourceRange range = new SourceRange(3, 8, 7, 1);
			range.AdjustForInsertion(new SourceRange(3, 4, 5, 2));
			Assert.Equal(new SourceRange(5, 6, 9, 1), range);

			// Text inserted where a range ends goes after it.
			SourceRange before = new SourceRange(1, 1, 3, 4);
			before.AdjustForInsertion(new SourceRange(3, 4, 3, 9));
			Assert.Equal(new SourceRange(1, 1, 3, 4), before);

			// Deleting (5,6)-(9,1) again: the part inside is removed, what follows moves back.
			SourceRange after = new SourceRange(9, 5, 10, 2);
			after.AdjustForDeletion(new SourceRange(5, 6, 9, 1));
			Assert.Equal(new SourceRange(5, 10, 6, 2), after);
			SourceRange overlapping = new SourceRange(4, 1, 7, 7);
			overlapping.AdjustForDeletion(new SourceRange(5, 6, 9, 1));
			Assert.Equal(new SourceRange(4, 1, 5, 6), overlapping);
		}
	}
}
