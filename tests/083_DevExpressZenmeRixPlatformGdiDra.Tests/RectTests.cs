using DevExpress.ZenmeRix.Platform.Drawing;
using Xunit;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Tests {
	public class RectTests {
		[Fact]
		public void CombineIntersectAndContain() {
			var a = new Rect(0, 0, 10, 10);
			var b = new Rect(5, 5, 10, 10);
			Assert.Equal(new Rect(0, 0, 15, 15), a.Combine(b));
			Assert.Equal(new Rect(5, 5, 5, 5), a.Intersect(b));
			Assert.True(a.IntersectsWith(b));
			Assert.False(a.IntersectsWith(new Rect(20, 20, 1, 1)));
			Assert.True(a.Contains(new Point(10, 10)));
			Assert.False(a.Contains(new Point(10.5, 3)));
			Assert.True(a.Contains(new Rect(2, 2, 3, 3)));
		}

		[Fact]
		public void EmptyIsNoAreaWhileAZeroSizeRectIsAPlace() {
			var point = new Rect(new Point(4, 4), Size.Zero);
			Assert.False(point.IsEmpty);
			Assert.True(Rect.Empty.IsEmpty);
			Assert.Equal(point, Rect.Empty.Combine(point));
			Assert.Equal(new Rect(4, 4, 6, 2), point.Combine(new Rect(10, 6, 0, 0)));
			Assert.False(Rect.Empty.IntersectsWith(new Rect(0, 0, 100, 100)));
			Assert.True(new Rect(0, 0, 2, 2).Intersect(new Rect(5, 5, 1, 1)).IsEmpty);
			Assert.True(Rect.Empty.Offset(new Point(3, 3)).IsEmpty);
		}

		[Fact]
		public void InflateAndCeiling() {
			var rect = new Rect(10, 10, 10, 4);
			rect.Inflate(12, 6);
			Assert.Equal(new Rect(-2, 4, 34, 16), rect);
			Assert.Equal(new Rect(-3, 3, 2, 5), new Rect(-2.3, 2.3, 1.2, 4.5).Ceiling());
		}
	}
}
