/*
 * Adapts refactoring actions to the smart tag action interfaces. RefactoringSuggestedAction pairs
 * one action with its refactoring context, shows the action's name, and when invoked waits for the
 * action's changes and passes them to CodeActionHandler.Apply. ActionsProvider wraps each given
 * action with the shared context and, when a session asks for actions, adds all wrappers to that
 * session's context on a background task. No nested actions, previews, pinning or default action
 * are provided.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Controls {
    public class RefactoringSuggestedAction : ISuggestedAction, ISearchItem {
        RefactoringAction action;
        RefactoringContext context;
        public RefactoringSuggestedAction(RefactoringAction action, RefactoringContext context) {
            this.action = action;
            this.context = context;
        }
        /// <summary>
        /// A null action falls back to a fixed placeholder name, and filtering and sorting both use
        /// the display text.
        /// </summary>
        public string DisplayText => action?.Name ?? "TEST";
        public string FilterText => DisplayText;
        public System.Windows.Media.ImageSource IconSource => null;
        public string SortText => DisplayText;
        public Task<IEnumerable<ISuggestedAction>> GetNestedActions(CancellationToken cancellationToken) => null;
        public Task<object> GetPreview(CancellationToken cancellationToken) => null;
        public Task Invoke(CancellationToken cancellationToken) {
            if (action == null)
                return Task.CompletedTask;
            // WaitForResult blocks the calling thread until Apply finishes, so the returned task
            // has already completed when Invoke returns.
            CodeActionHandler.Apply(action.Apply(context).WaitForResult(), "Apply Changes");
            return Task.CompletedTask;
        }
    }
    public class ActionsProvider : ISuggestedActionsProvider {
        IEnumerable<RefactoringSuggestedAction> actions;
        public ActionsProvider(IEnumerable<RefactoringAction> actions, RefactoringContext context) {
            // Select is deferred, so new wrapper objects are created each time the sequence is
            // enumerated, once per GetActions call.
            this.actions = actions.Select(act => new RefactoringSuggestedAction(act, context));
        }
        public bool AllowInvokeSingleActionInShortcut => false;
        public bool CanPinResult => false;
        public Task GetActions(ISmartTagSessionContext context) {
            // The token only stops the task if cancellation happens before it starts, and AddRange
            // then runs on a thread pool thread rather than the caller's thread.
            return Task.Factory.StartNew(() => {
                context.AddRange(actions);
            }, context.CancellationToken);
        }
        public ISuggestedAction GetDefaultAction() => null;
        public void PinResult(string header, IEnumerable<ISuggestedAction> filteredResult) { }
    }
}
