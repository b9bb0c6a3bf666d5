using System;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTag.UI {
	/// <summary>A menu header of given lines of text, one under the other.</summary>
	public class FormattedHeaderProvider : IHeaderProvider {
		readonly string[] lines;
		public FormattedHeaderProvider(params string[] lines) {
			this.lines = lines ?? new string[0];
		}
		public string GetHeaderText() {
			return string.Join(Environment.NewLine, lines);
		}
	}
}
