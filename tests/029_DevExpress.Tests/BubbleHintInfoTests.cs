using System.Drawing;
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

		[Fact]
		public void RestylingAHintLeavesTheFontItWasGiven() {
			using (Font given = new Font("Tahoma", 9f))
			using (BubbleHintInfo style = new BubbleHintInfo())
			using (BubbleHintInfo hint = new BubbleHintInfo()) {
				hint.CaptionFont = given;
				hint.SetStyle(style);

				Assert.True(given.GetHeight() > 0);
			}
		}
	}
}
