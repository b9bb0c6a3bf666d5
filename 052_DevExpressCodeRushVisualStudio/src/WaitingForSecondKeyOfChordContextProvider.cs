/*
 * MEF-exported context provider that reports whether Visual Studio is waiting for the second key
 * of a chord, judged by the DTE status bar. The context is satisfied when the status bar text
 * starts with "(" and ends with "...". Any exception, a missing application object or an empty
 * text yields false. The check runs synchronously and its result is wrapped in an already
 * completed task.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Contexts;
using DevExpress.CodeRush.Foundation.Parameters;
using EnvDTE;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VisualStudio {
    [ExportContextProvider]
    class WaitingForSecondKeyOfChordContextProvider : DefaultContextProvider {
        const string ProviderName = "WaitingForSecondKeyOfChord";
        const string ProviderDescription = "Satisfied when the IDE is waiting for Second Key Of Chord.";

        [Import]
        internal IApplicationObjectProvider ApplicationObjectProvider { get; set; }

        public override Task<bool> IsSatisfiedAsync(IProviderContext context, ParameterCollection parameters) {
            bool result = false;
            try {
                // If the imported ApplicationObjectProvider is null, the exception is caught below
                // and the context is reported as unsatisfied.
                DTE commands = ApplicationObjectProvider.ApplicationObject;
                if (commands != null && commands.StatusBar != null) {
                    string text = commands.StatusBar.Text;
                    if (!String.IsNullOrEmpty(text)) {
                        // For example, "(Ctrl+K) was pressed. Waiting for second key of chord..."
                        // passes both checks, while text lacking the leading parenthesis fails.
                        result = text.StartsWith("(") && text.EndsWith("...");
                    }
                }
            }
            catch { result = false; }
            return Task.FromResult(result);
        }
        /// <summary>
        /// Language, Name, Description and Category are sealed, so derived providers keep the empty
        /// language and the System category.
        /// </summary>
        public sealed override string Language {
            get { return String.Empty; }
        }
        public sealed override string Name {
            get { return ProviderName; }
        }
        public sealed override string Description {
            get { return ProviderDescription; }
        }
        public sealed override string Category {
            get { return "System"; }
        }
    }
}
