using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class SourceRangeBindingTests
	{
		/// <summary>A document's edit points: they move as text is inserted, as an editor moves them.</summary>
		class EditPoints : IDisposableEditPointFactory
		{
			public readonly List<Point> Live = new List<Point>();
			public IDisposableEditPoint CreateDisposableEditPoint(int line, int offset)
			{
				Point point = new Point(this, new SourcePoint(line, offset));
				Live.Add(point);
				return point;
			}
			public void Insert(SourceRange inserted)
			{
				foreach (Point point in Live)
					if (point.IsPushable || point.At != inserted.Start)
					{
						SourceRange moved = new SourceRange(point.At);
						moved.AdjustForInsertion(inserted);
						point.At = moved.Start;
					}
			}
			public class Point : IDisposableEditPoint
			{
				readonly EditPoints _Owner;
				public Point(EditPoints owner, SourcePoint at) { _Owner = owner; At = at; IsPushable = true; }
				public SourcePoint At;
				public int Line { get { return At.Line; } }
				public int Offset { get { return At.Offset; } }
				public bool IsPushable { get; set; }
				public void Dispose() { _Owner.Live.Remove(this); }
			}
		}

		[Fact]
		public void BoundRange_FollowsInsertionBefore_AndKeepsItsPlaceAfterUnbinding()
		{
			EditPoints document = new EditPoints();
			SourceRange range = new SourceRange(3, 5, 3, 9);
			range.BindToCode(document);
			SourceRange copy = range;
			Assert.True(range.IsBoundToCode);

			document.Insert(new SourceRange(1, 1, 3, 1));   // two lines inserted above
			Assert.Equal(new SourceRange(5, 5, 5, 9), range);
			Assert.Equal(new SourceRange(5, 5, 5, 9), copy);   // copies share the binding

			range.RemoveBinding();
			Assert.False(range.IsBoundToCode);
			Assert.Empty(document.Live);
			document.Insert(new SourceRange(1, 1, 2, 1));
			Assert.Equal(new SourceRange(5, 5, 5, 9), range);
			Assert.Equal(new SourceRange(5, 5, 5, 9), copy);
		}

		[Fact]
		public void Binding_CountsNestedBinds_AndAnchorThatIsNotPushableStays()
		{
			EditPoints document = new EditPoints();
			SourceRange range = new SourceRange(2, 3, 2, 6);
			range.BindToCode(document);
			range.BindToCode(document);
			SourcePoint start = range.Start;
			start.IsAnchorPushable = false;

			document.Insert(new SourceRange(2, 3, 2, 5));   // two characters typed at the start
			Assert.Equal(new SourceRange(2, 3, 2, 8), range);

			range.RemoveBinding();
			Assert.True(range.IsBoundToCode);
			range.RemoveAllBindings();
			Assert.False(range.IsBoundToCode);
			Assert.Empty(document.Live);
		}

		[Fact]
		public void ExtractAndRestore_MapBetweenDocumentAndExtractedText()
		{
			SourcePoint origin = new SourcePoint(10, 5);
			SourceRange inDocument = new SourceRange(10, 8, 12, 3);
			SourceRange extracted = inDocument.ExtractFromDocument(origin);
			Assert.Equal(new SourceRange(1, 4, 3, 3), extracted);
			Assert.Equal(inDocument, extracted.RestoreToDocument(origin));
			Assert.Equal(new SourceRange(21, 3, 22, 1), new SourceRange(1, 1, 2, 1).RestoreToDocument(new SourcePoint(21, 3)));
		}

		[Fact]
		public void GetRangesFromData_TakesTheRangesEachEntryCarries()
		{
			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			FileSourceRange withLinks = new FileSourceRange((SourceFile)null, new SourceRange(1, 1, 1, 5));
			withLinks.Data = new SourceRange[] { new SourceRange(2, 1, 2, 4), new SourceRange(3, 1, 3, 4) };
			ranges.Add(withLinks);
			ranges.Add(new FileSourceRange((SourceFile)null, new SourceRange(4, 1, 4, 2)));

			FileSourceRangeCollection links = ranges.GetRangesFromData();
			Assert.Equal(new[] { new SourceRange(2, 1, 2, 4), new SourceRange(3, 1, 3, 4) }, links.Ranges);
		}
	}
}
