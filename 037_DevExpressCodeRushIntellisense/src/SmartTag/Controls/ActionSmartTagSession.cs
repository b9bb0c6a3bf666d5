/*
 * Represents a smart tag session over a fixed list of suggested actions that is handed in and
 * never recollected. The constructor builds the display settings: the filter box is shown by
 * default, the header is shown only when header lines are given, and the initial filter text is
 * stored. The state members return constants and the control methods do nothing. The session keeps
 * one default suggested action, which GetDefaultAction returns or withholds depending on whether
 * the paired refactoring action accepts the current filter text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag.UI;
using DevExpress.CodeRush.Foundation.SmartTag.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Controls {
    public class ActionSmartTagSession : ISmartTagSession {
        ISuggestedAction defaultSuggestedAction;
        IDefaultRefactoringAction defaultRefactoringAction;
        public ActionSmartTagSession(IEnumerable<ISuggestedAction> suggestedActions, string filterText, ISuggestedAction defaultSuggestedAction, IDefaultRefactoringAction defaultRefactoringAction, params string[] headerTextLines) {
            SuggestedActions = suggestedActions;
            this.defaultSuggestedAction = defaultSuggestedAction;
            this.defaultRefactoringAction = defaultRefactoringAction;
            // Calling with no header arguments gives an empty params array, not null, so both
            // checks are needed before the header provider is built.
            bool showHeader = headerTextLines != null && headerTextLines.Any();
            Properties = new DefaultSessionProperties() {
                ShowHeader = showHeader,
                ShowProgress = false,
                ShowFilterByDefault = true,
                ShowFilterPallete = false,
                HeaderMode = HeaderMode.Text,
                HeaderProvider = showHeader ? new FormattedHeaderProvider(headerTextLines) : null,
                FilterText = filterText
            };
        }
        /// <summary>
        /// Raises Dismissed, then Recalculated, then FilterChanged with null arguments, in that
        /// order.
        /// </summary>
        void OnDismissed() {
            Dismissed.Invoke(this, EventArgs.Empty);
            Recalculated.Invoke(this, EventArgs.Empty);
            FilterChanged.Invoke(this, null);
        }
        /// <summary>
        /// These members report a fixed idle state: never collecting, dismissing or dismissed, with
        /// no context, presenter or provider.
        /// </summary>
        public bool CollectingItems => false;
        public ISmartTagSessionContext Context => null;
        public bool Dismissing => false;
        public bool IsDismissed => false;
        public ISmartTagPresenter Presenter => null;
        public ISessionProperties Properties { get; set; }
        public IEnumerable<ISuggestedAction> SuggestedActions { get; set; }
        public ISuggestedActionsProvider SuggestedActionsProvider => null;
        public event EventHandler Dismissed;
        public event EventHandler Recalculated;
        public event EventHandler<FilterChangedEventArgs> FilterChanged;
        /// <summary>
        /// Dismiss, SignalFilterChanged, SignalRecalculated and Start have no effect on this
        /// session.
        /// </summary>
        public void Dismiss() { }
        public void SignalFilterChanged(FilterChangedEventArgs ea) { }
        public void SignalRecalculated() { }
        public void Start() { }
        /// <summary>
        /// If either default is missing, the suggested action is returned as is, possibly null,
        /// with no check. When both exist, the filter text must pass IsCorrect: it is then pushed
        /// into the refactoring action before the action is returned, and otherwise null is
        /// returned, so no default is offered for text the action rejects.
        /// </summary>
        public ISuggestedAction GetDefaultAction(string filterText) {
            if (defaultRefactoringAction == null || defaultSuggestedAction == null)
                return defaultSuggestedAction;
            if (defaultRefactoringAction.IsCorrect(filterText)) {
                defaultRefactoringAction.SetText(filterText);
                return defaultSuggestedAction;
            }
            return null;
        }
    }
}
