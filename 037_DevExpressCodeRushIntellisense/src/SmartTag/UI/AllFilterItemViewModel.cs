/*
 * Filter item labelled "A - All" that matches the character 'a' in either case.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    public class AllFilterItemViewModel : FilterItemViewModel {
        public AllFilterItemViewModel() {
            DisplayText = "A - All";
            // The span from index 0 with length 1 marks the leading "A" of the display text.
            Spans = new[] { new TextSpan(0, 1) };
        }

        internal override bool IsKey(char ch) {
            return ch == 'a' || ch == 'A';
        }
    }
}
