using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Text;
using Xunit;

namespace DevExpress.ZenmeRix.Wpf.Tests {
	/// <summary>
	/// The core's ranges (one-based lines and columns) map to the editor's buffer positions and back.
	/// </summary>
	public class SourceRangeConverterTests {
		readonly TextSnapshot _Snapshot = new TextSnapshot("ab\ncdef\nxy");

		[Fact]
		public void RangeMapsToTheEditorSpanAndBack() {
			SnapshotSpan span = _Snapshot.GetSnapshotSpan(new SourceRange(2, 2, 2, 4));
			Assert.Equal("de", span.GetText());
			Assert.Equal(new SourceRange(2, 2, 2, 4), SourceRangeConverter.GetSourceRange(span));
			Assert.Equal(new SourcePoint(3, 2), SourceRangeConverter.GetSourcePoint(new SnapshotPoint(_Snapshot, 9)));
		}

		[Fact]
		public void RangeEndingPastTheLastLineIsClampedToTheText() {
			SnapshotSpan span = _Snapshot.GetSnapshotSpan(new SourceRange(2, 3, 7, 1));
			Assert.Equal(new Span(5, 5), span.Span);
			Assert.Equal(-1, SourceRangeConverter.GetPosition(_Snapshot, new SourcePoint(9, 1)));
		}

		[Fact]
		public void PointWithoutAPlaceInTheTextGivesTheDefaultSnapshotPoint() {
			Assert.Null(SourceRangeConverter.GetSnapshotPoint(_Snapshot, SourcePoint.Empty).Snapshot);
			Assert.Null(SourceRangeConverter.GetSnapshotPoint(_Snapshot, new SourcePoint(9, 1)).Snapshot);
			Assert.Equal(6, SourceRangeConverter.GetSnapshotPoint(_Snapshot, new SourcePoint(2, 4)).Position);
		}
	}
}
