using DevExpress.CodeRush.Core.BubbleHints;
using Xunit;

namespace CoreTests {
	public class BubbleHintInfoTests {
		[Fact]
		public void DisposingAHintLeavesTheFontsOfTheStyleItCameFrom() {
			using (BubbleHintInfo style = new BubbleHintInfo()) {
				new BubbleHintInfo(style).Dispose();

				Assert.True(style.CaptionFont.GetHeight() > 0);
				Assert.True(style.TextFont.GetHeight() > 0);
			}
		}
	}
}
