// Stands in for the control suite's super tool tip (not served): a tool tip of a title and text lines that a
// ToolTipControlInfo carries; its text is the lines joined, the way the stand-in's tool tips show text.
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class SuperToolTip {
		public SuperToolTip() { Items = new ToolTipItemCollection(); }
		public ToolTipItemCollection Items { get; private set; }
		public override string ToString() {
			List<string> lines = new List<string>();
			foreach (ToolTipItem item in Items)
				lines.Add(item.Text);
			return string.Join("\n", lines);
		}
	}
	public class ToolTipItem {
		public string Text { get; set; }
		public ImageCollectionBase Images { get; set; }
		public int ImageIndex { get; set; }
		public int ImageToTextDistance { get; set; }
	}
	public class ToolTipTitleItem : ToolTipItem { }
	public class ToolTipItemCollection : List<ToolTipItem> {
		public ToolTipTitleItem AddTitle(string title) {
			ToolTipTitleItem item = new ToolTipTitleItem { Text = title };
			Add(item);
			return item;
		}
		public ToolTipItem Add(string text) {
			ToolTipItem item = new ToolTipItem { Text = text };
			Add(item);
			return item;
		}
	}
}
