/*
 * Holds a display text and derives its description from it; for example, "Foo" yields
 * "Foo(description)".
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
    class TestSubCompletionModel {
        public TestSubCompletionModel(string displayText) {
            DisplayText = displayText;
        }
        public string DisplayText {
            get; set;
        }
        public string Description { get { return DisplayText + "(description)"; } }
    }
}
