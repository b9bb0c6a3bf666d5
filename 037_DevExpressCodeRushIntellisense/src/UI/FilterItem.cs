/*
 * Describes one filter entry: a display name, a single highlighted-letter span, a completion type
 * and an Available flag. Create strips the '&' marker from a hint to get the name and the span.
 * When an availability expression is given, its property name is extracted and the compiled
 * expression is re-run each time the parent view model reports a change to that property, updating
 * Available.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class FilterItem : ViewModelBase {
        /// <summary>
        /// Starts true and is not evaluated at construction; it changes only after the parent
        /// raises a change for the watched property.
        /// </summary>
        bool available = true;
        Func<bool> availabilityCheck;
        string propertyName;
        IEnumerable<TextSpan> spans;
        protected FilterItem(BindableBase parentViewModel, string name, CompletionType completionType, IEnumerable<TextSpan> spans, Expression<Func<bool>> availabilityCheckExpr) {
            Name = name;
            Spans = spans;
            Type = completionType;
            if (availabilityCheckExpr != null) {
                propertyName = GetPropertyName(availabilityCheckExpr);
                availabilityCheck = availabilityCheckExpr.Compile();
                // The parent's event holds a reference to this item for as long as the parent
                // lives.
                parentViewModel.PropertyChanged += ehPropertyChanged;
            }
        }

        void ehPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (string.IsNullOrEmpty(propertyName)) return;
            if (e.PropertyName == propertyName)
                Available = availabilityCheck();
        }
        /// <summary>
        /// The first '&amp;' marks the letter to highlight and is removed. For "Ex&amp;tension" the
        /// index is 2, prefix "Ex", suffix "tension", name "Extension", so 't' is highlighted.
        /// Without '&amp;', IndexOf gives -1, Substring(0) keeps the whole hint, and the index is
        /// clamped to 0 so the first letter is highlighted. A null hint throws.
        /// </summary>
        static void GetHintAndHighlightPosition(string thisHint, out int highlightLetterPosition, out string displayHint) {
            highlightLetterPosition = thisHint.IndexOf('&');
            string prefix;
            if (highlightLetterPosition > 0)
                prefix = thisHint.Substring(0, highlightLetterPosition);
            else
                prefix = string.Empty;
            string suffix = thisHint.Substring(highlightLetterPosition + 1);
            displayHint = prefix + suffix;
            if (highlightLetterPosition < 0) highlightLetterPosition = 0;
        }
        public static FilterItem Create(BindableBase viewModel, string hint, CompletionType completionType, Expression<Func<bool>> availabilityCheck) {
            int highlightLetterPosition;
            string displayHint;
            GetHintAndHighlightPosition(hint, out highlightLetterPosition, out displayHint);
            // Spans always holds exactly one span, one character long.
            var spans = new TextSpan[] { new TextSpan(highlightLetterPosition, 1) };
            return new FilterItem(viewModel, displayHint, completionType, spans, availabilityCheck);
        }
        public string Name { get; private set; }
        public IEnumerable<TextSpan> Spans {
            get { return spans; }
            private set { SetProperty(ref spans, value, () => Spans); }
        }
        public bool Available {
            get { return available; }
            set { SetProperty(ref available, value, () => Available); }
        }
        public CompletionType Type { get; private set; }
    }
}
