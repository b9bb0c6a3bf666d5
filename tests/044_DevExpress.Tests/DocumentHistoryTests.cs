using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class DocumentHistoryTests
	{
		[Fact]
		public void Branch_CarriesARangeThroughTheEditsMadeAfterIt()
		{
			DocumentHistory history = new DocumentHistory();
			DocumentHistorySlice slice = history.Branch();
			SourceRange range = new SourceRange(5, 3, 5, 8);

			// Two lines inserted above move the range down; two characters deleted at its start
			// take its first two characters with them.
			history.Insert(new SourceRange(2, 1, 4, 1));
			history.Delete(new SourceRange(7, 1, 7, 3));

			Assert.Equal(new SourceRange(7, 1, 7, 6), (SourceRange)slice.Transform(range));
			Assert.Equal(new SourceRange(7, 1, 7, 6), (SourceRange)history.Current.Transform(range));
			Assert.Equal(range, (SourceRange)history.Branch().Transform(range));
		}

		[Fact]
		public void ClearedHistory_LeavesOlderSlicesWithoutEdits()
		{
			DocumentHistory history = new DocumentHistory();
			DocumentHistorySlice slice = history.Branch();
			int cleared = 0;
			history.BeforeClear += delegate { cleared++; };
			history.Insert(new SourceRange(1, 1, 3, 1));
			history.Clear();

			Assert.Equal(1, cleared);
			Assert.False(slice.IsValid);
			Assert.Equal(new SourceRange(4, 1, 4, 2), (SourceRange)slice.Transform(new SourceRange(4, 1, 4, 2)));
		}

		[Fact]
		public void TransformWithRecover_GivesAReplacedRangeTheNewText()
		{
			DocumentHistory history = new DocumentHistory();
			DocumentHistorySlice slice = history.Branch();
			SourceRange replaced = new SourceRange(3, 5, 3, 10);
			history.Delete(replaced);
			history.Insert(new SourceRange(3, 5, 4, 2));

			Assert.Equal(new SourceRange(4, 2, 4, 2), (SourceRange)slice.Transform(replaced));
			Assert.Equal(new SourceRange(3, 5, 4, 2), (SourceRange)slice.TransformWithRecover(replaced));
		}

		[Fact]
		public void UpdateRanges_MovesEachResultByTheChangesAboveIt()
		{
			// Made bottom-up: the change at line 5 first, then the one at line 2, which adds a line.
			SourceRange[] oldRanges = { new SourceRange(2, 1, 2, 4), new SourceRange(5, 3, 5, 5) };
			SourceRange[] newRanges = { new SourceRange(2, 1, 3, 3), new SourceRange(5, 3, 6, 4) };

			SourceRange[] result = new DocumentHistory().UpdateRanges(oldRanges, newRanges);

			Assert.Equal(new SourceRange(2, 1, 3, 3), result[0]);
			Assert.Equal(new SourceRange(6, 3, 7, 4), result[1]);
			Assert.Null(new DocumentHistory().UpdateRanges(oldRanges, new SourceRange[1]));
		}
	}
}
