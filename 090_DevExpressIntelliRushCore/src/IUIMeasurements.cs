/*
 * Declares sizing calculations for the completion popup. Widths come from a session or a list of
 * completion strings, heights and minimum height from text formatting properties, and the size
 * limits from the screen around a visual element. A separate call records the size the user last
 * chose.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace DevExpress.IntelliRush.Core {
	public interface IUIMeasurements {
		double GetOptimalWidth(Visual visualElement, ICompletionSession session, TextRunProperties textRunProperties);
		double GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties textRunProperties);
		double GetElementMaxWidthFromScreen(Visual visualElement);
		double GetElementMaxHeightFromScreen(Visual visualElement);
		double GetOptimalHeight(Visual visualElement, TextRunProperties textProperties);
		double GetMinHeight(TextRunProperties textProps);
		void SetLastUserDefinedSize(double width, double height);
	}
}
