/*
 * Declares sizing calculations for the completion list. It gives an optimal width for a session
 * and a maximum width for a list of completion strings, both measured with the given text run
 * properties. It also gives the maximum width and height from the screen that holds a visual,
 * optimal and minimum heights (the minimum takes a factor that defaults to 3), and a way to record
 * a size the user chose.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Intellisense.IntelliRush {
    public interface IUIMeasurements {
        double GetOptimalWidth(Visual visualElement, ICompletionSession session, TextRunProperties textRunProperties);
        double GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties textRunProperties);
        double GetElementMaxWidthFromScreen(Visual visualElement);
        double GetElementMaxHeightFromScreen(Visual visualElement);
        double GetOptimalHeight(Visual visualElement, TextRunProperties textProperties);
        double GetMinHeight(TextRunProperties textProps, double multiply = 3);
        void SetLastUserDefinedSize(double width, double height);
    }

}
