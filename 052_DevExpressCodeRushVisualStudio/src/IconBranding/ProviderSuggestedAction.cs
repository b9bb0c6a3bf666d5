/*
 * Adapts a Visual Studio suggested action to the CodeRush ISuggestedAction and ISearchItem
 * interfaces so it can be listed and searched. The display, filter and sort texts all come from
 * the default refactoring's caption when one is supplied, otherwise from the wrapped action's
 * text. It has no icon, nested actions or preview, and Invoke runs the wrapped action and then
 * returns a completed task.
 */
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeAnalysis.Refactorings.Actions;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    public class ProviderSuggestedAction : ISuggestedAction, ISearchItem {
        Microsoft.VisualStudio.Language.Intellisense.ISuggestedAction action;
        IDefaultRefactoringAction defaultRefactoring;

        public ProviderSuggestedAction(Microsoft.VisualStudio.Language.Intellisense.ISuggestedAction action, IDefaultRefactoringAction defaultRefactoring = null) {
            this.defaultRefactoring = defaultRefactoring;
            this.action = action;
        }

        /// <summary>
        /// A null input gives null. Select is deferred, so each enumeration creates new wrappers,
        /// always without a default refactoring.
        /// </summary>
        public static IEnumerable<ISuggestedAction> GetActions(IEnumerable<Microsoft.VisualStudio.Language.Intellisense.ISuggestedAction> actions)
            => actions?.Select(act => new ProviderSuggestedAction(act));

        public string DisplayText => defaultRefactoring == null ? action?.DisplayText : defaultRefactoring.Caption;

        public ImageSource IconSource => null;

        public string FilterText => DisplayText;

        public string SortText => DisplayText;



        /// <summary>
        /// Both this method and GetPreview return a null task rather than a task with a null
        /// result, so callers must test for null before awaiting.
        /// </summary>
        public Task<IEnumerable<ISuggestedAction>> GetNestedActions(CancellationToken cancellationToken) => null;

        public Task<object> GetPreview(CancellationToken cancellationToken) => null;

        public Task Invoke(CancellationToken cancellationToken) {
            if(this.action == null)
                return Task.CompletedTask;
            // The wrapped action is called with a default token, so the token passed to this
            // method is not forwarded.
            this.action.Invoke(default(CancellationToken));
            return Task.CompletedTask;
        }
    }
}
