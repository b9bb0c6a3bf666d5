using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.SmartTag.UI;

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
		/// <summary>The lines in a text block, in the menu's font and foreground when it has text properties.</summary>
		public FrameworkElement CreateHeader(IPresenterPropertiesProvider presenterPropertiesProvider) {
			var result = new TextBlock { Text = GetHeaderText() };
			TextRunProperties properties = presenterPropertiesProvider?.TextRunProperties;
			if(properties != null) {
				result.FontFamily = properties.Typeface.FontFamily;
				result.FontSize = properties.FontRenderingEmSize;
				result.Foreground = properties.ForegroundBrush;
			}
			return result;
		}
	}
}
