using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace DevExpress.CodeRush.Foundation.SmartTag.UI {
	/// <summary>
	/// The sizes the smart-tag menu takes: its rows' height in its font, the screen that holds it, the width its entries
	/// need, and the size the user last dragged it to (kept in the smart-tag options; -1 when there are none).
	/// </summary>
	public interface IUIMeasurements {
		double GetItemHeight(TextRunProperties textProps);
		double GetMinHeight(TextRunProperties textProps);
		double GetScreenHeight(Visual visualParent);
		double GetScreenWidth(Visual visualParent);
		double GuessMaxWidth(IList<string> items, TextRunProperties textProps);
		void SetLastUserDefinedSize(double width, double height);
		double GetUserDefinedHeight();
		double GetUserDefinedWidth();
	}
}
