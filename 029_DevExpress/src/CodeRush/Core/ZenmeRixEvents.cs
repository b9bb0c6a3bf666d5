/*
 * Defines the data passed between the editor and pluggable completion providers, and the provider
 * that raises the events. The availability args capture the active view, the caret, the file and
 * the element at the caret, and a handler answers by setting Available. Completion and
 * CompletionSet describe the entries a provider can offer. IntellisenseCompletionProvider builds
 * its args from the active text view and raises CheckAvailability or CollectCompletions. It times
 * each call when disk profiling is on, and it logs and swallows exceptions thrown by handlers.
 */
using System;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {

    public class CheckCompletionProviderAvailabilityEventArgs : EventArgs {
        /// <summary>
        /// Chains to the full constructor and leaves ProviderName null.
        /// </summary>
        public CheckCompletionProviderAvailabilityEventArgs(TextView textView, SourcePoint caret, SourceFile fileNode, LanguageElement activeElement) : this(textView, caret, fileNode, activeElement, null) {
        }
        public CheckCompletionProviderAvailabilityEventArgs(TextView textView, SourcePoint caret, SourceFile fileNode, LanguageElement activeElement, string providerName)
            : base() {
            this.ActiveElement = activeElement;
            this.Caret = caret;
            this.FileNode = fileNode;
            this.TextView = textView;
            this.ProviderName = providerName;
        }
        /// <summary>
        /// The context values are set only by the constructors or subclasses; Available is the one
        /// property handlers write.
        /// </summary>
        public LanguageElement ActiveElement { get; protected set; }
        public SourcePoint Caret { get; protected set; }
        /// <summary>
        /// Typed as LanguageElement although the constructors accept a SourceFile.
        /// </summary>
        public LanguageElement FileNode { get; protected set; }
        public TextView TextView { get; protected set; }
        public string ProviderName { get; protected set; }
        public bool Available { get; set; }
    }
}

// IntellisenseCollectingCompletions
namespace DevExpress.CodeRush.Core {
    using System.Collections.Generic;
    using DevExpress.CodeRush.StructuralParser;
    /// <summary>
    /// The one string fills Description, DisplayText and InsertionText, and callers override
    /// whichever should differ, such as a shorter DisplayText. ShowType starts as Below.
    /// </summary>
    public class Completion {
        public Completion(string insertion) {
            this.Description = insertion;
            this.DisplayText = insertion;
            this.InsertionText = insertion;

            this.ShowType = CompletionShowType.Below;
        }
        public string Description { get; set; }
        public string DisplayText { get; set; }
        public string InsertionText { get; set; }
        public object IconSource { get; set; }
        public object Tag { get; set; }
        public string CompletionType { get; set; }
        public string ExpansionText { get; set; }
        public SourceRange ExpansionRange { get; set; }
        public CompletionShowType ShowType { get; set; }
    }

    public class CompletionSet {
        #region Members

        private List<Completion> _Completions;
        #endregion

        #region Constructors
        public CompletionSet() { }
        /// <summary>
        /// Both constructors go through the Completions getter, which creates the list on demand.
        /// </summary>
        public CompletionSet(Completion completion) { this.Completions.Add(completion); }
        public CompletionSet(IEnumerable<Completion> completions) { this.Completions.AddRange(completions); }
        #endregion

        #region Properties
        public string Name { get; set; }
        public SourceRange ApplicableTo { get; set; }
        /// <summary>
        /// Never returns null: a missing list, including null assigned through the setter, is
        /// replaced by a new empty list on the next read.
        /// </summary>
        public List<Completion> Completions {
            get {
                if (_Completions == null)
                    _Completions = new List<Completion>();

                return _Completions;
            }
            set {
                _Completions = value;
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Add and the insert methods work on the same lazily created list, so they also work on a
        /// fresh set. Insert and InsertRange throw for an index outside zero to the current count.
        /// </summary>
        public void Add(Completion completion) { Completions.Add(completion); }
        public void Insert(int index, Completion completion) { Completions.Insert(index, completion); }
        public void InsertRange(int index, IEnumerable<Completion> collection) { Completions.InsertRange(index, collection); }
        #endregion
    }
}

//IntellisenseCompletions
namespace DevExpress.CodeRush.Core {

    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.StructuralParser.Diagnostics;

    /// <summary>
    /// A virtual provider that enables you to plug your own completions within the completion list.
    /// </summary>
    [ToolboxItem(true), EditorBrowsable(EditorBrowsableState.Never)]
    public class IntellisenseCompletionProvider : ProviderBase {
        protected internal override string ExtensionCategory {
            get {
                return "Intellisense";
            }
        }

        /// <summary>
        /// Handled starts as true, so without a LanguageSupported handler every language is
        /// supported; a handler rejects a language by clearing Handled.
        /// </summary>
        public override bool IsLanguageSupported(string languageID) {
            LanguageSupportedEventArgs args = GetLanguageSupportedArgs(languageID);
            args.Handled = true;
            if (LanguageSupported != null)
                LanguageSupported(args);
            return args.Handled;
        }

        [Category("Completion"), Description("Handle this optional event if you want to restrict your provider to one or more programming languages.If you do not handle this event, your provider will be available in all programming languages.")]
        public event LanguageSupportedEventHandler LanguageSupported;


        [Category("Completion"), Description("Handle this event to indicate what conditions this provider is available or recommended under.")]
        public event CheckCompletionProviderAvailabilityEventHandler CheckAvailability;
        /// <summary>
        /// Uses the active text view. If its FileNode is not a SourceFile, the cast gives null and
        /// the GetChildAt call throws.
        /// </summary>
        internal static CheckCompletionProviderAvailabilityEventArgs GetAvailabilityEventArgs() {
            TextView view = CodeRush.TextViews.Active;
            SourceFile fileNode = view.FileNode as SourceFile;
            SourcePoint currentPos = view.Caret.SourcePoint;
            LanguageElement activeElement = fileNode.GetChildAt(currentPos);
            return new CheckCompletionProviderAvailabilityEventArgs(view, currentPos, fileNode, activeElement);
        }

        /// <summary>
        /// Returns false when nothing subscribes or args is null.
        /// </summary>
        internal bool Available(CheckCompletionProviderAvailabilityEventArgs args) {
            if (CheckAvailability == null || args == null)
                return false;

            IProfilingTask task = null;
            // A profiling task starts only when a profiling service exists and logs to disk; the
            // finally block ends it whatever the outcome.
            if (ParserServices.HasProfilingService) {
                if (ParserServices.ProfilingService.LogToDisk) {
                    task = ParserServices.ProfilingService.StartTask(string.Format("Check Completion Provider Availability : {0} {1} {2}", ProviderName, args.FileNode, args.Caret));
                }
            }
            try {
                // Reset first, so a handler that leaves the flag alone reports unavailable and a
                // value left in reused args does not carry over. Several handlers share the same
                // args, so the last write decides.
                args.Available = false;
                CheckAvailability(this, args);
                return args.Available;
            } catch (System.Exception e) {
                Log.SendException(String.Format("Unable to check availability of the '{0}' provider", ProviderName), e);
            }
            finally {
                if (task != null)
                    ParserServices.ProfilingService.EndTask(task);
            }
            return false;
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Available() {
            CheckCompletionProviderAvailabilityEventArgs args = GetAvailabilityEventArgs();
            return Available(args);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IntellisenseCollectingCompletionsEventArgs GetCollectCompletionsEventArgs() {
            TextView view = CodeRush.TextViews.Active;
            SourceFile fileNode = view.FileNode as SourceFile;
            SourcePoint currentPos = view.Caret.SourcePoint;
            LanguageElement activeElement = fileNode.GetChildAt(currentPos);
            SourceRange range = new SourceRange(view.Caret.SourcePoint); // In this context, empty range represents the current text caret position.
            return new IntellisenseCollectingCompletionsEventArgs(view, currentPos, fileNode, activeElement, range);
        }

        [Category("Completion"), Description("Handle this event to get intellisense completion set.")]
        public event CollectCompletionsEventHandler CollectCompletions;
        /// <summary>
        /// Handlers add their results to args, and the method itself returns nothing. If a handler
        /// throws, the exception is logged and swallowed, any changes already made to args stay,
        /// and handlers after it are not called.
        /// </summary>
        public void TryCollectCompletions(IntellisenseCollectingCompletionsEventArgs args) {
            if (CollectCompletions == null || args == null)
                return;

            IProfilingTask task = null;
            if (ParserServices.HasProfilingService) {
                if (ParserServices.ProfilingService.LogToDisk) {
                    task = ParserServices.ProfilingService.StartTask(string.Format("TryCollectCompletions : {0} {1} {2}", ProviderName, args.FileNode, args.Caret));
                }
            }
            try {
                CollectCompletions(this, args);
                return;
            } catch (System.Exception e) {
                Log.SendException(String.Format("Exception when collecting completions from the '{0}' provider", ProviderName), e);
            }
            finally {
                if (task != null)
                    ParserServices.ProfilingService.EndTask(task);
            }
        }
    }
}
