using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense.IntelliRush;

namespace DevExpress.CodeRush.VSIntelliRush {
	/// <summary>
	/// The IntelliRush list's sizes (037's IUIMeasurements, which the presenter's provider imports), over the screen helper:
	/// as wide as its entries need, at most half the screen; 40% of the screen high, or the size the user last gave it.
	/// </summary>
	[Export(typeof(IUIMeasurements))]
	class IntelliRushUIMeasurements : IUIMeasurements {
		readonly ScreenHelper helper = new ScreenHelper();
		double userWidth, userHeight;

		public double GetOptimalWidth(Visual visualElement, ICompletionSession session, TextRunProperties textRunProperties) {
			if (userWidth > 0)
				return userWidth;
			return helper.GetMaxWidth(visualElement, session, textRunProperties);
		}
		public double GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties textRunProperties) {
			return helper.GetMaxWidth(visualElement, completions, textRunProperties);
		}
		public double GetElementMaxWidthFromScreen(Visual visualElement) {
			return helper.GetScreenRect(visualElement).Width;
		}
		public double GetElementMaxHeightFromScreen(Visual visualElement) {
			return helper.GetScreenRect(visualElement).Height;
		}
		public double GetOptimalHeight(Visual visualElement, TextRunProperties textProperties) {
			if (userHeight > 0)
				return userHeight;
			return helper.GetOptimalHeightFromScreen(visualElement);
		}
		public double GetMinHeight(TextRunProperties textProps, double multiply = 3) {
			return helper.GetItemHeight(textProps) * multiply;
		}
		public void SetLastUserDefinedSize(double width, double height) {
			userWidth = width;
			userHeight = height;
		}
	}
}
