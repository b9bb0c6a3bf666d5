/*
 * Watches editor activity through CodeRush EventNexus events and, after each parse, decides
 * whether to compare the file's new syntax tree with its previous snapshot. Event handlers set
 * one-shot flags and nesting counters (undo/redo, paste, template expansion, refactoring,
 * DuplicateLine, text fields and linked identifiers). ehAfterParse reads these and clears the
 * one-shot flags to skip comparisons after those actions. A cache keyed by document path holds the
 * last parse snapshot per file. It is seeded at construction, refreshed on activation from the
 * thread pool and replaced on each accepted parse, so writes to it from ehDocumentActivated and
 * ehAfterParse go through a lock. ApplyAdvisingRules runs a fixed, ordered list of rules over code
 * differences, filters the resulting advices by options, and raises one FeatureAdvising event per
 * remaining advice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace FeatureAdvisor
{
    public class FeatureAdvisor
    {
        #region Variables

        /// <summary>
        /// One-shot flag set by undo/redo events or the Edit.Undo/Edit.Redo commands; the next
        /// ehAfterParse that gets past its early returns clears it and skips advising.
        /// </summary>
        private bool _UndoRedoExecuted;
        /// <summary>
        /// Counts template expansions that have begun but not finished; any value above zero
        /// suppresses advising unless the current expansion is the "using" template.
        /// </summary>
        private int _TemplateExpanded;
        private int _RefactoringActivated;
        private int _ActionExecuted;
        /// <summary>
        /// Stays true after a refactoring ends until one parse has passed with no refactoring
        /// active, so the parse that follows a refactoring is also skipped.
        /// </summary>
        private bool _RefactoringWasActivated;
        private bool _FeatureInvoked;
        private bool _AutoCompleteInvoked;
        /// <summary>
        /// Gates whether an Edit.Paste command marks the next parse as not to be advised.
        /// </summary>
        private bool _IgnoreDifferencesAfterPaste = true;
        private bool _EditPasteCommandActivated;
        private bool _TextDocumentReloaded;
        /// <summary>
        /// Set when the caret changes line; for VB files ehAfterParse waits for this before
        /// comparing, then clears it.
        /// </summary>
        private bool _ChangesCommited;
        private bool _TextFieldActive;
        /// <summary>
        /// Records whether the most recent template expansion was named "using"; that template
        /// still allows advising while it expands.
        /// </summary>
        private bool _UsingTemplateExpanded;

        private FeatureAdvisorOptions _Options;
        
        private static FeatureAdvisor _Instance;
        public static FeatureAdvisor Instance
        {
            // Creates the instance on first use; the constructor also assigns _Instance, so a
            // directly constructed advisor becomes the one returned here.
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FeatureAdvisor();
                }
                return _Instance;
            }
        }

        private FeatureAdvisorOptions Options
        {
            // Loads options lazily; ehOptionsChanged sets _Options to null so that the next access
            // reloads them.
            get
            {
                if (_Options == null)
                {
                    _Options = FeatureAdvisorOptions.Load();
                }
                return _Options;
            }
        }

        private bool RefactoringActive 
        {   
            get 
            {
                return _RefactoringActivated > 0;
            }
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Drops the cached snapshot of a closing document so a later reopen starts from a fresh
        /// baseline.
        /// </summary>
        void ehDocumentClosing(DocumentEventArgs ea)
        {
            if (ea.Document == null)
            {
                return;
            }
            string fileName = ea.Document.FullName;
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            _ParsedFiles.Remove(fileName);
        }

        /// <summary>
        /// On activation, replaces the cached snapshot with a clone of the document's current tree
        /// and resets the caret baseline to the current caret.
        /// </summary>
        void ehDocumentActivated(DocumentEventArgs ea)
        {   
            if (ea.Document == null)
            {
                return;
            }
            string documentPath = ea.Document.FullName;
            if (string.IsNullOrEmpty(documentPath))
            {
                return;
            }   
            TextDocument doc = ea.Document as TextDocument;
            if (doc == null || doc.FileNodeWithoutParse == null)
            {
                return;
            }
            SourceFile fileNode = doc.FileNodeWithoutParse as SourceFile;
            // Captures the entry present now so the background work can tell whether ehAfterParse
            // replaced it in the meantime.
            AfterParseResult queuedResult;
            lock (_ParsedFilesLock)
            {
                queuedResult = _ParsedFiles[documentPath];
            }
            // Cloning runs on the thread pool; the tree is passed as state, and a null state (the
            // node is not a SourceFile) skips the work.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    if (_ParsedFiles != null && state != null)
                    {
                        AfterParseResult clonedResult = 
                            new AfterParseResult((state as SourceFile).Clone() as SourceFile, null);
                        lock (_ParsedFilesLock)
                        {
                            // Only overwrites the entry if it is still the object captured before
                            // queuing, so a newer result stored by ehAfterParse is not replaced by
                            // this older clone.
                            if (_ParsedFiles[documentPath] == queuedResult)
                            {
                                _ParsedFiles[documentPath] = clonedResult;
                            }
                        }
                    }
                }
                catch
                {
                }
            }, fileNode);
            
            // The caret at activation becomes the start point of the range later handed to the
            // comparison.
            if (doc != null && doc.ActiveView != null)
            {
                _OldCaret = doc.ActiveView.Caret.SourcePoint;
            }
            else
            {
                _OldCaret = SourcePoint.Empty;
            }
        }

        /// <summary>
        /// Records the caret just before parsing; ehAfterParse pairs it with _OldCaret to bound the
        /// edited area.
        /// </summary>
        void ehBeforeParse(BeforeParseEventArgs ea)
        {
            if (ea.TextDocument != null && ea.TextDocument.ActiveView != null)
            {
                _NewCaret = ea.TextDocument.ActiveView.Caret.SourcePoint;
            }
            else
            {
                _NewCaret = SourcePoint.Empty;
            }
        }
        
        /// <summary>
        /// Main decision point: updates the per-file snapshot and compares old and new trees unless
        /// a recent action suppresses advising. The early returns below leave every flag untouched,
        /// so flags persist until a parse gets past them.
        /// </summary>
        void ehAfterParse(AfterParseEventArgs ea)
        {
            SourceFile fileNode = GetFileNode(ea.ParseResult);
            if (!AdvisingHelper.IsLanguageValid(fileNode))
            {
                return;
            }
            if (AdvisingHelper.IsVBFile(fileNode) && !_ChangesCommited)
            {
                return;
            }
            if (CodeRush.Windows.IsIntellisenseActive)
            {
                return;
            }
            _ChangesCommited = false;
            // The pair (caret at the previous accepted parse, caret before this parse) goes to the
            // comparison; the new caret then becomes the start for the next parse.
            List<SourcePoint> sourcePoints = new List<SourcePoint>() { _OldCaret, _NewCaret };
            _OldCaret = _NewCaret;
            string fileName = ea.FileName;
            AfterParseResult oldResult;
            lock (_ParsedFilesLock)
            {
                oldResult = _ParsedFiles[fileName];
            }
            AfterParseResult newResult = new AfterParseResult(fileNode, ea.Errors);
            bool oldResultHasErrors;

            // When the helper rejects the pair, the cache is not updated and no flag is cleared;
            // the old snapshot stays as the baseline.
            if (!AdvisingHelper.CheckCompareWithErrors(oldResult, newResult, sourcePoints, out oldResultHasErrors))
            {   
                return;
            }
            // Links the new result to the stored result's predecessor if it has one, otherwise to
            // the stored result itself.
            if (oldResultHasErrors)
            {                
                newResult.PrevResult = (oldResult != null && oldResult.PrevResult != null) ? oldResult.PrevResult : oldResult;
            }

            // Compares against the predecessor when one exists. Example: A (no errors) is cached;
            // B parses with errors and is stored with PrevResult A; then C arrives and is compared
            // with A, not with B.
            if (oldResult != null && oldResult.PrevResult != null)
            {
                oldResult = oldResult.PrevResult;
            }
            // A result with parse errors keeps the baseline chosen above as its predecessor. In
            // the example, C with errors gets PrevResult A.
            if (newResult.ParsingErrors != null && newResult.ParsingErrors.Count > 0)
            {
                newResult.PrevResult = oldResult;
            }
            
            // Stores a clone rather than the node handed in by the event, and stores it before the
            // suppression checks, so skipped edits still become the baseline for the next
            // comparison.
            newResult.FileNode = (fileNode.Clone() as SourceFile);
            lock (_ParsedFilesLock)
            {
                _ParsedFiles[fileName] = newResult;
            }

            bool doAdvise = true;
            
            if (_UndoRedoExecuted)
            {
                _UndoRedoExecuted = false;
                doAdvise = false;
            }

            // Inside a template expansion advising is off, except for the "using" template.
            if (_TemplateExpanded > 0 && !_UsingTemplateExpanded)
            {
                doAdvise = false;
            }

            if (_ActionExecuted > 0)
            {
                doAdvise = false;
            }

            // Suppresses while a refactoring is active and for the first parse after it ends; the
            // sticky flag is cleared only once no refactoring is active.
            if (RefactoringActive || _RefactoringWasActivated)
            {
                if (!RefactoringActive)
                {
                    _RefactoringWasActivated = false;
                }
                doAdvise = false;
            }

            // After a Visual Studio feature or CodeRush feature invocation, advising is skipped
            // unless it was an autocomplete or the "using" template; both one-shot flags are
            // cleared here.
            if (_FeatureInvoked)
            {
                _FeatureInvoked = false;
                if (!_AutoCompleteInvoked && !_UsingTemplateExpanded)
                {
                    doAdvise = false;
                }
                _UsingTemplateExpanded = false;
            }

            if (_EditPasteCommandActivated)
            {
                _EditPasteCommandActivated = false;
                doAdvise = false;
            }
            
            if (_TextDocumentReloaded)
            {   
                _TextDocumentReloaded = false;
                doAdvise = false;
            }

            // A committed or active text field or linked identifier suppresses advising unless an
            // autocomplete triggered the parse.
            if (!_AutoCompleteInvoked && _TextFieldActive)
            {
                _TextFieldActive = false;                               
                doAdvise = false;
            }

            if (!_AutoCompleteInvoked)
            {
                if (AdvisingHelper.TextFieldIsActive() || AdvisingHelper.LinksIsActive())
                {
                    doAdvise = false;
                }
            }

            // The autocomplete flag only affects the parse that immediately follows it.
            _AutoCompleteInvoked = false;

            if (doAdvise && oldResult != null && newResult != null)
            {
                Compare(oldResult, newResult, sourcePoints);
            }
        }

        /// <summary>
        /// Tracks line changes for the VB commit rule and moves the comparison start point when
        /// formatting, paste or undo/redo moves the caret into another member or namespace.
        /// </summary>
        void ehCaretMoved(CaretMovedEventArgs ea)
        {
            if (ea.NewPosition == null && ea.OldPosition == null)
            {
                return;
            }
            if (ea.NewPosition != null && ea.OldPosition != null)
            {
                // Any move to a different line counts as committing changes; the flag accumulates
                // until ehAfterParse clears it.
                _ChangesCommited |= !(ea.OldPosition.Line == ea.NewPosition.Line);
            }
            // Only caret moves caused by implicit formatting, paste or undo/redo may move the
            // start point; ordinary navigation returns here.
            if (ea.Reason != CaretMovedReason.FormattingImplicit &&
                ea.Reason != CaretMovedReason.EditPaste &&
                ea.Reason != CaretMovedReason.EditUndoRedo)
            {
                return;
            }
            TextView view = CodeRush.TextViews.Active;
            if (view == null || view.FileNode == null)
            {
                return;
            }
            LanguageElement newElement = ea.NewPosition != null ? AdvisingHelper.GetCurrentMemberOrNamespace(view.FileNode as SourceFile, ea.NewPosition.SourcePoint) : null;
            LanguageElement oldElement = ea.OldPosition != null ? AdvisingHelper.GetCurrentMemberOrNamespace(view.FileNode as SourceFile, ea.OldPosition.SourcePoint) : null;

            if (newElement != null || oldElement != null)
            {
                // When the caret lands in a different member or namespace, the start point jumps
                // there, so the next comparison range does not span the two elements.
                if (newElement != oldElement && ea.NewPosition != null)
                {
                    _OldCaret = ea.NewPosition.SourcePoint;
                }
            }
        }

        void ehBeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
        {
            // Reset on every expansion, so a nested non-"using" template clears the exception.
            _UsingTemplateExpanded = ea.TemplateName == "using";
            _TemplateExpanded++;
        }

        void ehAfterTemplateExpand(AfterTemplateExpandEventArgs ea)
        {
            if (_TemplateExpanded > 0)
            {
                // Decrements with a floor of zero, so an unmatched After event cannot make the
                // counter negative.
                _TemplateExpanded--;
            }
        }

        void ehRefactoringActivated(RefactoringActivationEventArgs ea)
        {
            // Counts nested activations and raises the sticky flag that ehAfterParse clears one
            // parse after the last deactivation.
            _RefactoringActivated++;
            _RefactoringWasActivated = true;
        }

        void ehRefactoringDeactivated(RefactoringActivationEventArgs ea)
        {
            if (_RefactoringActivated > 0)
            {
                _RefactoringActivated--;
            }
        }

        void ehUndoExecuting(UndoExecutingEventArgs ea)
        {
            // Both the executing and executed events set the same one-shot flag.
            ehUndoExecuted(ea);
        }

        void ehUndoExecuted(UndoExecutedEventArgs ea)
        {
            _UndoRedoExecuted = true;
        }

        void ehRedoExecuting(UndoEventArgs ea)
        {
            ehRedoExecuted(ea);
        }

        void ehRedoExecuted(UndoEventArgs ea)
        {
            _UndoRedoExecuted = true;
        }

        void ehClipboardChanged(ClipboardChangedEventArgs ea)
        {
            var lines = ea.Details.Text;
        }

        void ehCommandExecuting(CommandExecutingEventArgs ea)
        {
            // Paste suppresses the next advising pass only when _IgnoreDifferencesAfterPaste is
            // set.
            if (_IgnoreDifferencesAfterPaste && ea.CommandName == "Edit.Paste")
            {   
                _EditPasteCommandActivated = true;
            }
            if (ea.CommandName == "Edit.Undo" || ea.CommandName == "Edit.Redo")
            {
                _UndoRedoExecuted = true;
            }
            // Marks any command that AdvisingHelper classes as a Visual Studio feature, so the
            // next parse is not advised.
            if (AdvisingHelper.IsVSFeature(ea.CommandGroup, ea.CommandID))
            {
                _FeatureInvoked = true;
            }
        }

        void ehBeforeActionExecute(ExecuteEventArgs ea)
        {
            if (ea.Action == null)
            {
                return;
            }
            // Only the DuplicateLine action is counted; ehAfterActionExecute decrements the same
            // counter.
            if (ea.Action.ActionName == "DuplicateLine") 
            {
                _ActionExecuted++;
            }
        }

        void ehAfterActionExecute(ExecuteEventArgs ea)
        {
            if (ea.Action == null)
            {
                return;
            }
            if (ea.Action.ActionName == "DuplicateLine")
            {
                _ActionExecuted--;
            }
        }

        void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reads the enabled state before discarding cached options, which loads the options
            // first if none are loaded, so the comparison below sees the old and new values.
            bool prevEnabled = Options.Enabled;
            if (ea.OptionsPages.Contains(typeof(OptFeatureAdvisor)))
            {
                _Options = null;
            }
            // Only a change in the enabled state matters. Enabling resubscribes and reseeds the
            // cache; disabling unsubscribes and empties it. The OptionsChanged handler itself
            // stays attached so the advisor can be re-enabled.
            if (prevEnabled != Options.Enabled)
            {
                if (Options.Enabled == true)
                {
                    SubscribeEvents();
                    UpdateParsedFiles();
                }
                else
                {
                    UnsubscribeEvents();
                    _ParsedFiles.Clear();
                }
            }
        }

        void ehFeatureInvoked(FeatureInvokedEventArgs ea)
        {
            // Recomputed on every feature invocation, so a later non-autocomplete feature clears
            // an earlier autocomplete mark.
            _AutoCompleteInvoked = AdvisingHelper.IsAutoComplete(ea.Text);
            _FeatureInvoked = true;
        }

        void ehTextDocumentReloaded(TextDocumentEventArgs ea)
        {
            _TextDocumentReloaded = true;
        }
                
        void ehTextBufferChanged(TextBufferChangedEventArgs ea)
        {
            // Any buffer change while a text field or linked identifiers are active marks the next
            // parse as not to be advised.
            if (AdvisingHelper.TextFieldIsActive() || AdvisingHelper.LinksIsActive())
            {
                _TextFieldActive = true;
            }
        }
        

        void ehTextFieldCommitted(TextFieldEventArgs ea)
        {            
            _TextFieldActive = true;
        }

        void ehLinkedIdentifierCommitted(LinkedIdentifierCommittedEventArgs ea)
        {            
            _TextFieldActive = true;
        }
        
        #endregion

        #region Private and Public Methods

        /// <summary>
        /// Returns the node itself when it is a SourceFile, otherwise its owning file node; a null
        /// node gives null.
        /// </summary>
        private SourceFile GetFileNode(LanguageElement node)
        {   
            if (node == null)
            {
                return null;
            }

            if (node.ElementType == LanguageElementType.SourceFile)
            {   
                return node as SourceFile;
            }
            
            return node.FileNode;
        }

        private FeatureAdvisingEventArgs CreateFeatureAdvisingEventArgs(FeatureAdvice advice)
        {
            // Copies each advice field into event arguments; the binding range array is cloned so
            // handlers get their own array, while BindingStrings is passed as is.
            return new FeatureAdvisingEventArgs()
            {
                Name = advice.Name,
                FeatureName = advice.FeatureName,
                FeatureCategory = AdvisingHelper.GetFeatureCategory(advice.Type),                 
                UserElementCode = advice.UserElementCode,
                AdviceText = advice.AdviceText,
                FileName = advice.FileName,
                BindingRanges = (advice.BindingRanges != null) ? (advice.BindingRanges.Clone() as SourceRange[]) : null,
                BindingHash = advice.BindingHash,
                BindingStrings = advice.BindingStrings,
                IsCombinable = advice.IsCombinable,
                ElementType = advice.ElementType,
                LanguageID = advice.LanguageID
            };
        }
        
        private void FireOnFeatureAdvising(IEnumerable<FeatureAdvice> advices)
        {   
            foreach (FeatureAdvice advice in advices)
            {
                EventNexus.OnFeatureAdvising(CreateFeatureAdvisingEventArgs(advice));
            }
        }

        /// <summary>
        /// Runs every rule in GetRules order over the differences and collects advices from rules
        /// that can advise. A rule with Break set stops the loop only when it has produced advice.
        /// The two filters then apply according to the options, and one event is raised per
        /// remaining advice.
        /// </summary>
        public void ApplyAdvisingRules(CodeDifferenceCollection differences, IEnumerable<ComparingContext> contexts)
        {
            List<FeatureAdvice> advices = new List<FeatureAdvice>();
            foreach (IAdvisingRule rule in GetRules())
            {
                if (rule != null)
                {
                    // Rules are new instances on each call, and each is reset before checking, so
                    // no advice carries over from an earlier comparison.
                    rule.ResetAdvices();
                    rule.CheckCodeDifferences(differences, contexts);
                    if (rule.CanAdvise())
                    {
                        advices.AddRange(rule.GetAdvices());
                        if (rule.Break)
                        {
                            break;
                        }
                    }
                }
            }
            // Exactly one of the two filters takes effect: with FilterBasedOnFeatureStatistics
            // false, "don't show" settings remove advices and the query-count filter passes the
            // list through; with it true, the reverse.
            advices = FilterAdvicesWithDontShowItems(advices);
            advices = FilterAdvicesWithQueryCount(advices);
            if (advices.Count > 0)
            {
                FireOnFeatureAdvising(advices);
            }
        }

        private List<FeatureAdvice> FilterAdvicesWithDontShowItems(List<FeatureAdvice> advices)
        {            
            // When statistics-based filtering is on, "don't show" settings are ignored and the
            // list is returned unchanged.
            if (Options.FilterBasedOnFeatureStatistics)
            {
                return advices;
            }
            List<FeatureAdvice> filteredAdvices = new List<FeatureAdvice>();
            foreach (FeatureAdvice advice in advices)
            {
                if (!Options.IsDontShowChecked(advice))
                {
                    filteredAdvices.Add(advice);
                }
            }
            return filteredAdvices;
        }

        private List<FeatureAdvice> FilterAdvicesWithQueryCount(List<FeatureAdvice> advices)
        {            
            if (!Options.FilterBasedOnFeatureStatistics)
            {
                return advices;
            }
            List<FeatureAdvice> filteredAdvices = new List<FeatureAdvice>();
            foreach (FeatureAdvice advice in advices)
            {   
                // Advices with no feature name cannot be looked up in the statistics, so they are
                // always kept.
                if (string.IsNullOrEmpty(advice.FeatureName))
                {
                    filteredAdvices.Add(advice);
                    continue;
                }
                // Template advices are counted under "Templates", all other types under
                // "RefactoringProvider". An advice survives only if its feature has never been
                // requested, e.g. a count of 0 keeps it and 1 drops it.
                string category = advice.Type == FeatureAdviceType.Template ? "Templates" : "RefactoringProvider";
                if (CodeRush.Feature.GetRequestCount(advice.FeatureName, category) == 0)
                {
                    filteredAdvices.Add(advice);
                }
            }
            return filteredAdvices;
        }

        private void Compare(AfterParseResult oldResult, AfterParseResult newResult, List<SourcePoint> sourcePoints)
        {
            // Only constructs the task and keeps no reference to it, so any effect of the
            // comparison comes from the task's constructor.
            new FeatureAdvisorComparingTask(oldResult, newResult, sourcePoints);
        }

        private static IEnumerable<IAdvisingRule> GetRules()
        {
            // Order matters because a rule with Break set stops the rules after it; renaming is
            // consulted first.
            return new List<IAdvisingRule>()
            {   
                new RenamingAdvisingRule(),
                new UsingNamespaceAdvisingRule(),
                new PrimitiveTemplatesAdvisingRule(),
                new EmptyTemplatesAdvisingRule(),
                new IfElseTemplatesAdvisingRule(),
                new FlowTemplatesAdvisingRule(),
                new TryTemplatesAdvisingRule(),
                new CreatingTypesAdvisingRule(),
                new TypeShotcutsAdvisingRule()
            };
        }

        private void SubscribeEvents()
        {   
            // Does nothing while the feature is disabled; ehOptionsChanged calls this again when
            // it becomes enabled.
            if (!Options.Enabled)
            {
                return;
            }
            EventNexus.DocumentActivated += ehDocumentActivated;
            EventNexus.DocumentClosing += ehDocumentClosing;
            EventNexus.BeforeParse += ehBeforeParse;
            EventNexus.AfterParse += ehAfterParse;
            EventNexus.CaretMoved += ehCaretMoved;
            EventNexus.BeforeTemplateExpand += ehBeforeTemplateExpand;
            EventNexus.AfterTemplateExpand += ehAfterTemplateExpand;
            EventNexus.RefactoringActivated += ehRefactoringActivated;            
            EventNexus.RefactoringDeactivated += ehRefactoringDeactivated;
            EventNexus.FeatureInvoked += ehFeatureInvoked;            
            EventNexus.UndoExecuting += ehUndoExecuting;
            EventNexus.UndoExecuted += ehUndoExecuted;
            EventNexus.RedoExecuting += ehRedoExecuting;
            EventNexus.RedoExecuted += ehRedoExecuted;
            EventNexus.ClipboardChanged += ehClipboardChanged;
            EventNexus.CommandExecuting += ehCommandExecuting;
            EventNexus.TextDocumentReloaded += ehTextDocumentReloaded;
            EventNexus.BeforeActionExecute += ehBeforeActionExecute;
            EventNexus.AfterActionExecute += ehAfterActionExecute;
            EventNexus.TextBufferChanged += ehTextBufferChanged;
            EventNexus.TextFieldCommitted += ehTextFieldCommitted;
            EventNexus.LinkedIdentifierCommitted += ehLinkedIdentifierCommitted;
        }

        /// <summary>
        /// Detaches every handler attached in SubscribeEvents, without checking options, and stops
        /// the comparing task manager. OptionsChanged is not detached here.
        /// </summary>
        private void UnsubscribeEvents()
        {   
            EventNexus.DocumentActivated -= ehDocumentActivated;
            EventNexus.DocumentClosing -= ehDocumentClosing;
            EventNexus.BeforeParse -= ehBeforeParse;
            EventNexus.AfterParse -= ehAfterParse;
            EventNexus.CaretMoved -= ehCaretMoved;
            EventNexus.BeforeTemplateExpand -= ehBeforeTemplateExpand;
            EventNexus.AfterTemplateExpand -= ehAfterTemplateExpand;
            EventNexus.RefactoringActivated -= ehRefactoringActivated;            
            EventNexus.RefactoringDeactivated -= ehRefactoringDeactivated;
            EventNexus.FeatureInvoked -= ehFeatureInvoked;
            EventNexus.UndoExecuting -= ehUndoExecuting;
            EventNexus.UndoExecuted -= ehUndoExecuted;
            EventNexus.RedoExecuting -= ehRedoExecuting;
            EventNexus.RedoExecuted -= ehRedoExecuted;
            EventNexus.ClipboardChanged -= ehClipboardChanged;
            EventNexus.CommandExecuting -= ehCommandExecuting;
            EventNexus.TextDocumentReloaded -= ehTextDocumentReloaded;
            EventNexus.BeforeActionExecute -= ehBeforeActionExecute;
            EventNexus.AfterActionExecute -= ehAfterActionExecute;
            EventNexus.TextBufferChanged -= ehTextBufferChanged;
            EventNexus.TextFieldCommitted -= ehTextFieldCommitted;
            EventNexus.LinkedIdentifierCommitted -= ehLinkedIdentifierCommitted;
            FeatureAdvisorComparingTaskManager.Stop();
        }

        /// <summary>
        /// Seeds the cache with a clone of each open text document's current tree, using no parse
        /// errors and no predecessor, so the first parse of each file has a baseline.
        /// </summary>
        private void UpdateParsedFiles()
        {
            if (CodeRush.Documents == null)
            {
                return;
            }
            IEnumerable<Document> docs = CodeRush.Documents.GetAllOpenedDocuments();
            if (docs == null)
            {
                return;
            }            
            foreach (Document doc in docs)
            {
                TextDocument textDoc = doc as TextDocument;
                if (textDoc != null)
                {
                    string documentPath = doc.FullName;
                    if (!string.IsNullOrEmpty(documentPath))
                    {
                        SourceFile fileNode = textDoc.FileNodeWithoutParse as SourceFile;
                        if (fileNode != null)
                        {
                            _ParsedFiles[documentPath] = new AfterParseResult(fileNode.Clone() as SourceFile, null);
                        }
                    }
                }
            }
        }

        #endregion
        
        #region Private Fields
        
        private SourcePoint _OldCaret = SourcePoint.Empty;
        private SourcePoint _NewCaret = SourcePoint.Empty;        
        /// <summary>
        /// Holds one snapshot per document full path; the entry is replaced on each accepted parse
        /// and on activation, and removed on close.
        /// </summary>
        private ParsingResultCache _ParsedFiles = new ParsingResultCache();
        /// <summary>
        /// Guards _ParsedFiles reads and writes in ehDocumentActivated and ehAfterParse, because
        /// activation refreshes entries from a thread-pool thread.
        /// </summary>
        private readonly object _ParsedFilesLock = new object();
        
        #endregion

        #region Constructors

        public FeatureAdvisor()
        {
            // Registers itself as the shared instance before subscribing, so handlers and Instance
            // refer to the same object.
            _Instance = this;
            SubscribeEvents();
            // OptionsChanged is attached regardless of the enabled state, so enabling the feature
            // later can subscribe the other handlers.
            EventNexus.OptionsChanged += ehOptionsChanged;
            UpdateParsedFiles();
        }

        /// <summary>
        /// Detaches the options handler and all other handlers when the object is finalized.
        /// </summary>
        ~FeatureAdvisor()
        {
            EventNexus.OptionsChanged -= ehOptionsChanged;
            UnsubscribeEvents();
        }

        #endregion
    }
    
    /// <summary>
    /// Groups advices into deleted, new and changed sets; the class only carries these three
    /// sequences.
    /// </summary>
    public class HistoryUpdateEventArgs
    {
        public IEnumerable<FeatureAdvice> Deleted { get; set; }
        public IEnumerable<FeatureAdvice> New { get; set; }
        public IEnumerable<FeatureAdvice> Changed { get; set; }
    }
}
