using System;
using System.Linq;
using DevExpress.CodeRush.Foundation.Clipboard;
using DevExpress.CodeRush.Platform.Collections;
using Xunit;

namespace DevExpress.CodeRush.ClipboardHistoryGrid.Tests {
	// The grid's own entries hold WPF data objects, which Mono can't load: the entries here hold text.
	public class ClipboardHistoryTests {
		class TextEntry : IClipboardEntry, IEquatable<IClipboardEntry> {
			public TextEntry(string text) {
				Text = text;
			}
			public string Text { get; }
			public bool Equals(IClipboardEntry other) => (other as TextEntry)?.Text == Text;
		}

		[Fact]
		public void TheGridHistoryKeepsTheNewestThirtyEntriesOnceEach() {
			var history = new RecentItemsHistory<IClipboardEntry>(new ClipboardHistoryGridEntryFactory().HistoryOptions);
			for (int i = 0; i < 40; i++)
				history.Add(new TextEntry("copy " + i));
			history.Add(new TextEntry("copy 35"));

			string[] kept = history.Cast<TextEntry>().Select(e => e.Text).ToArray();
			Assert.Equal(30, kept.Length);
			Assert.Equal(new[] { "copy 35", "copy 39", "copy 38" }, kept.Take(3));
			Assert.Single(kept, "copy 35");
			Assert.Equal("copy 10", kept.Last());
		}
	}
}
