using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class QueuedEditTests
	{
		[Fact]
		public void QueuedEdits_SortLastFirst_DeletionBeforeInsertionAtItsStart()
		{
			QueuedReplace top = new QueuedReplace(new SourceRange(2, 1, 2, 5), "x");
			QueuedDelete delete = new QueuedDelete(new SourceRange(5, 3, 6, 1));
			// An insertion queued inside the deletion is moved to the deletion's start.
			QueuedInsert insert = new QueuedInsert(new SourcePoint(5, 8), "y");
			insert.SetStart(delete.Range.Start);
			LanguageElementCollection edits = new LanguageElementCollection();
			edits.Add(top);
			edits.Add(insert);
			edits.Add(delete);

			edits.SortReverse();

			Assert.Same(delete, edits[0]);
			Assert.Same(insert, edits[1]);
			Assert.Same(top, edits[2]);
			Assert.Equal(new SourceRange(5, 3, 5, 3), insert.Range);
			Assert.Equal("y", insert.NewCode);
		}
	}
}
