/*
 * Search context that passes the filter text to its base and reports cancellation from the
 * supplied token, so a search polling IsCancellationRequested stops once that token is cancelled.
 */
using System.Windows;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    class SearchContext : SimpleSearchContext {
        System.Threading.CancellationToken cancellationToken;
        public SearchContext(string filterText, System.Threading.CancellationToken cancellationToken)
            : base(filterText) {
            this.cancellationToken = cancellationToken;
        }

        public override bool IsCancellationRequested {
            get {
                return cancellationToken.IsCancellationRequested;
            }
        }
    }
}
