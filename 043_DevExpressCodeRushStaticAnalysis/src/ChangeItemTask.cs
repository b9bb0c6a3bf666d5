/*
 * Runs one queued change item through the enabled code issue providers on a background thread and
 * reports the cached and the fresh issues to a callback. Execute calls ProcessItemAsync, which
 * publishes the item's change and file on the task context and then calls CheckCodeIssues.
 * CheckCodeIssues resolves the scope, asks each provider for issues and, for a ranged check,
 * merges the fresh results with cached issues outside the checked range. Other tasks share the
 * context, so its ActiveFile, ActiveDescriptor, ActiveResolver, CalculationIsActive and IsAborted
 * values are set and cleared around each step. IsAborted is checked after scope resolution and
 * after each provider, and it can stop the work early.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Threading;
using DevExpress.CodeRush.Core;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Security;

namespace DevExpress.CodeRush.StaticAnalysisTools
{
    /// <summary>
    /// Queued unit of work for a single ChangeDescriptorItem; two tasks are Equal when their
    /// descriptors are both null or IsEqualTo reports them equal.
    /// </summary>
    public class ChangeItemTask : BackgroundTaskBase
    {
        ChangeDescriptorItem _Descriptor;
        CodeIssueWorkerEnvironment _Environment;
        EventHandler<CodeIssuesCheckedEventArgs> _CheckedHandler;
        /// <summary>
        /// EnqueueChange passes the same context object to every task made for a change, so any
        /// state this task sets on it must be cleared once the task is done.
        /// </summary>
        IChangeDescriptorItemTaskContext _Context;

        public ChangeItemTask(ChangeDescriptorItem item, IChangeDescriptorItemTaskContext context, CodeIssueWorkerEnvironment environment, EventHandler<CodeIssuesCheckedEventArgs> checkedHandler)
        {
            _Environment = environment;
            _Descriptor = item;
            _CheckedHandler = checkedHandler;
            _Context = context;
        }

        protected override void Execute()
        {
            ProcessItemAsync(_Descriptor);
        }

        public override bool Equals(object obj)
        {
            ChangeItemTask otherTask = obj as ChangeItemTask;
            // A comparison with anything that is not a ChangeItemTask falls back to the base
            // object equality.
            if (otherTask == null)
                return base.Equals(obj);

            return AreSame(Descriptor, otherTask.Descriptor);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two null descriptors count as the same, exactly one null never matches, and otherwise
        /// IsEqualTo decides.
        /// </summary>
        static bool AreSame(ChangeDescriptorItem first, ChangeDescriptorItem second)
        {
            if (first == null && second == null)
                return true;

            if (first == null || second == null)
                return false;

            return first.IsEqualTo(second);
        }

        public bool AreSame(ChangeDescriptorItem changeItem)
        {
            return AreSame(Descriptor, changeItem);
        }

        public ChangeDescriptorItem Descriptor
        {
            get { return _Descriptor; }
        }

        /// <summary>
        /// This attribute lets the catch below receive corrupted-state exceptions (such as access
        /// violations) that the .NET Framework runtime otherwise does not hand to managed catch
        /// blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        void ProcessItemAsync(ChangeDescriptorItem item)
        {
            if (item == null)
                return;

            CodeIssuesDiskLog.SendLine(">ProcessItemAsync");
           
            // ActiveDescriptor is set before the try so that the finally always clears it; the
            // worker's MergeChange compares against it to see which change is running.
            _Context.ActiveDescriptor = item.Change;
            try
            {
                string sourceFileName = "";
                string sourceFilePath = "";
                // An item without a FileNode still passes through here with empty names;
                // CheckCodeIssues then returns at once.
                if (item.FileNode != null)
                {
                    sourceFileName = item.FileNode.Name;
                    sourceFilePath = item.FileNode.FilePath;
                }

                _Context.ActiveFile = sourceFileName;
                _Context.ActiveFilePath = sourceFilePath;
                CodeIssuesDiskLog.SendLine("Checking {0}...", sourceFileName);
                CheckCodeIssues(item);
                CodeIssuesDiskLog.SendLine(" Finished.");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the finally still resets the shared
                // context.
                CodeIssuesDiskLog.SendException(ex);
            }
            finally
            {
                _Context.ActiveFile = null;
                _Context.ActiveFilePath = null;
                _Context.ActiveDescriptor = null;
                CodeIssuesDiskLog.SendLine("<ProcessItemAsync");
            }
        }

        /// <summary>
        /// Returns without raising the callback, leaving IsChecked false, when the item has no file
        /// or the environment refuses the file. Otherwise the callback fires once after the
        /// finally, with null new issues if nothing was produced.
        /// </summary>
        void CheckCodeIssues(ChangeDescriptorItem item)
        {
            if (item == null)
                return;

            SourceFile fileNode = item.FileNode;
            if (fileNode == null)
                return;

            // IsChecked is false during the check and is set to true in the finally, whatever the
            // outcome.
            item.IsChecked = false;

            if (!_Environment.CanCheckCodeIssues(fileNode))
                return;

            _Context.CalculationIsActive = true;

            // BeginAnalysis and EndAnalysis bracket the whole check, and the finally makes sure
            // EndAnalysis runs after any exception.
            TextDocument activeDocument = fileNode.Document as TextDocument;

            if (activeDocument != null)
                activeDocument.BeginAnalysis();

            IEnumerable<CodeIssue> oldCodeIssues = null;
            IEnumerable<CodeIssue> newCodeIssues = null;

            // Clearing IsAborted first keeps a stale abort from an earlier item from cancelling
            // this one.
            _Context.IsAborted = false;

            try
            {
                // The cached issues are read before the new pass; they go to the callback as the
                // old set and, in a ranged check, supply the issues that lie outside the scope.
                oldCodeIssues = _Environment.GetCachedCodeIssues(fileNode);

                IElement scope = fileNode;
                bool rangedCheck = false;
                // A non-null Scope makes this a ranged check of that element alone; null means the
                // whole file.
                if (item.Scope != null)
                {
                    scope = item.Scope;
                    rangedCheck = true;
                }

                if (rangedCheck)
                    CodeIssuesDiskLog.SendLine("Ranged check");

                CodeIssuesDiskLog.SendLine("Resolving scope");
                ScopeResolveResult resolvedScope = ResolveScope(scope);

                // After an abort the providers are skipped and newCodeIssues stays null, though a
                // ranged check still builds a list from the kept old issues below.
                if (!_Context.IsAborted)
                {
                    newCodeIssues = CheckCodeIssues(resolvedScope, fileNode, scope);

                    if (newCodeIssues != null)
                    {
                        // The copy exists only to count the issues for the log line.
                        List<CodeIssue> newCodeIssuesList = new List<CodeIssue>(newCodeIssues);
                        CodeIssuesDiskLog.SendLine("Found {0} issues", newCodeIssuesList.Count);
                    }
                }

                if (rangedCheck)
                    newCodeIssues = CombineIssues(scope, oldCodeIssues, newCodeIssues);
            }
            catch (Exception ex)
            {
                // A ThreadAbortException is not logged; the runtime raises it again at the end of
                // the catch, so the code after the finally does not run.
                if (!(ex is System.Threading.ThreadAbortException))
                    CodeIssuesDiskLog.SendException(ex);
            }
            finally
            {
                if (activeDocument != null)
                    activeDocument.EndAnalysis();
                item.IsChecked = true;
            }


            _Context.CalculationIsActive = false;

            // IsAborted is passed along before it is reset, so the callback learns whether this
            // run was cut short.
            OnChecked(item, oldCodeIssues, newCodeIssues, _Context.IsAborted);

            _Context.IsAborted = false;
        }

        /// <summary>
        /// Exceptions thrown by the handler are logged and swallowed, so a failing subscriber
        /// cannot break the task.
        /// </summary>
        void OnChecked(
            ChangeDescriptorItem changeItem, IEnumerable<CodeIssue> oldCodeIssues, 
            IEnumerable<CodeIssue> newCodeIssues, bool wasAborted)
        {
            EventHandler<CodeIssuesCheckedEventArgs> handler = _CheckedHandler;
            if (handler == null)
                return;

            try
            {
                CodeIssuesCheckedEventArgs ea = new CodeIssuesCheckedEventArgs(changeItem, oldCodeIssues, newCodeIssues, wasAborted);
                handler(this, ea);
            }
            catch (Exception ex)
            {
                if (!(ex is System.Threading.ThreadAbortException))
                    CodeIssuesDiskLog.SendException(ex);
            }
        }

        /// <summary>
        /// Convenience overloads pass nulls through; the three-argument form then falls back to the
        /// whole file as scope.
        /// </summary>
        IEnumerable<CodeIssue> CheckCodeIssues(SourceFile fileNode)
        {
            return CheckCodeIssues(null, fileNode);
        }

        IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolvedScope, SourceFile fileNode)
        {
            return CheckCodeIssues(resolvedScope, fileNode, null);
        }

        /// <summary>
        /// Returns null when parsing is off for the file or there are no providers. Otherwise it
        /// returns a list, which may be empty, built in provider order. On abort it stops and
        /// returns what it has so far, without the issues of the provider that was running.
        /// </summary>
        IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolvedScope, SourceFile fileNode, IElement scope)
        {
            if (fileNode == null || !_Environment.ParsingEnabled(fileNode))
                return null;

            if (scope == null)
                scope = fileNode;

            IEnumerable<CodeIssueProvider> providers = _Environment.GetEnabledProviders();
            if (providers == null)
                return null;

            _Context.CalculationIsActive = true;

            List<CodeIssue> issues = new List<CodeIssue>();
            // One event-args object serves every provider; CheckCodeIssue swaps its Provider for
            // each call.
            CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(null, scope);
            ea.SetResolvedScope(resolvedScope);
            ISuppressionScope suppressionScope = _Environment.GetSuppressionScope(fileNode);

            foreach (CodeIssueProvider provider in providers)
            {
                IEnumerable<CodeIssue> codeIssues = CheckCodeIssue(ea, fileNode, suppressionScope, provider);
                if (_Context.IsAborted)
                    break;

                if (codeIssues == null)
                    continue;
                // Issues whose Range and HighlightRange are both empty are dropped.
                foreach (CodeIssue codeIssue in codeIssues)
                    if (!HasEmptyRanges(codeIssue))
                        issues.Add(codeIssue);
            }

            return issues;
        }

        /// <summary>
        /// The language comes from the file extension, so a provider runs only when the extension
        /// maps to a language the provider supports and has enabled, and the provider is not
        /// suppressed. A failing provider yields null, so the loop moves on to the next one.
        /// </summary>
        IEnumerable<CodeIssue> CheckCodeIssue(CheckCodeIssuesEventArgs ea, SourceFile fileNode,
            ISuppressionScope suppressionScope, CodeIssueProvider provider)
        {
            ea.Provider = provider;
            if (fileNode == null)
                return null;

            try
            {
                string extension = System.IO.Path.GetExtension(fileNode.FilePath);
                string languageID = ParserServices.LanguageService.GetLanguageID(extension);
                if (String.IsNullOrEmpty(languageID))
                    return null;

                if (!provider.IsLanguageSupported(languageID))
                    return null;

                if (!provider.IsLanguageEnabled(languageID))
                    return null;

                if (IsSuppressed(provider, suppressionScope))
                    return null;

                return provider.GetCodeIssues(ea);
            }
            catch (Exception ex)
            {
                if (!(ex is System.Threading.ThreadAbortException))
                    CodeIssuesDiskLog.SendException(ex);
                return null;
            }
            finally
            {
                // Provider is cleared even on early return or failure, so the shared args never
                // keep a stale provider.
                ea.Provider = null;
            }
        }

        bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope)
        {
            // A null environment means nothing is suppressed.
            return _Environment != null && _Environment.IsSuppressed(provider, scope);
        }

        /// <summary>
        /// True only when both ranges are empty; a null issue counts as not empty.
        /// </summary>
        bool HasEmptyRanges(CodeIssue issue)
        {
            if (issue == null)
                return false;

            if (issue.Range.IsEmpty)
                return issue.HighlightRange.IsEmpty;
            return false;
        }

        ScopeResolveResult ResolveScope(IElement scope)
        {
            if (scope == null)
                return null;

            // With an unknown language the flag stays true; otherwise it follows whether the
            // language supports types, and its inverse becomes the third argument of Resolve.
            bool useBuiltInResolveReferencesFlags = true;
            string langID = ParserServices.LanguageService.GetLanguageID(scope);
            if (!String.IsNullOrEmpty(langID))
                useBuiltInResolveReferencesFlags = ParserServices.LanguageService.SupportsTypes(langID);

            DeclarationReferenceFilter filter = new DeclarationReferenceFilter();
            ScopeReferencesFlags flags = ScopeReferencesFlags.ResolvePartialDeclarations;
            // The resolver sits on the shared context only while Resolve runs, and the finally
            // clears it even if Resolve throws.
            _Context.ActiveResolver = new ScopeReferencesResolver(filter, flags);

            try
            {
                return _Context.ActiveResolver.Resolve(scope, true, !useBuiltInResolveReferencesFlags);
            }
            finally
            {
                _Context.ActiveResolver = null;
            }
        }

        /// <summary>
        /// Keeps old issues from outside the checked range and fills in new ones, without duplicate
        /// provider-and-range pairs; a null scope returns the new issues unchanged.
        /// </summary>
        IEnumerable<CodeIssue> CombineIssues(IElement scope, IEnumerable<CodeIssue> oldIssues, IEnumerable<CodeIssue> newIssues)
        {
            if (scope == null)
                return newIssues;

            IssueRangeTupleHashSet hashSet = new IssueRangeTupleHashSet();
            List<CodeIssue> result = CombineOldIssues(scope, oldIssues, hashSet);
            CombineNewIssues(result, newIssues, hashSet);

            return result;
        }

        /// <summary>
        /// An old issue is dropped when its range equals the scope's range or when its start or its
        /// end falls in that range per Contains. Example: with a scope over 10–20, an issue over
        /// 5–8 is kept and one over 15–25 is dropped.
        /// </summary>
        bool NeedToKeepOldIssue(CodeIssue issue, SourceRange checkedScopeRange)
        {
            SourceRange issueRange = issue.Range;
            if (issueRange == checkedScopeRange)
                return false;

            if (checkedScopeRange.Contains(issueRange.Start))
                return false;

            if (checkedScopeRange.Contains(issueRange.End))
                return false;

            return true;
        }

        /// <summary>
        /// Tuple supplies structural Equals and GetHashCode, so two keys match when both the
        /// provider and the range are equal.
        /// </summary>
        class IssueRangeTuple : Tuple<CodeIssueProvider, SourceRange>
        {
            public IssueRangeTuple(CodeIssueProvider provider, SourceRange range) :
                base(provider, range)
            { }
        }

        /// <summary>
        /// A Dictionary used as a set; Add throws on a duplicate key, so callers check Contains
        /// first.
        /// </summary>
        class IssueRangeTupleHashSet
        {
            Dictionary<IssueRangeTuple, IssueRangeTuple> dict = new Dictionary<IssueRangeTuple, IssueRangeTuple>();

            public void Add(IssueRangeTuple tuple)
            {
              dict.Add(tuple, tuple);
            }

            public bool Contains(IssueRangeTuple tuple)
            {
                return dict.ContainsKey(tuple);
            }
        }


        List<CodeIssue> CombineOldIssues(IElement scope, IEnumerable<CodeIssue> oldIssues, IssueRangeTupleHashSet hashSet)
        {
            SourceRange checkedScopeRange = (SourceRange)scope.FirstRange;
            List<CodeIssue> result = new List<CodeIssue>();
            foreach (CodeIssue issue in oldIssues)
            {
                if (NeedToKeepOldIssue(issue, checkedScopeRange))
                {
                    // issue.Range is read after UpdateRangeFromMarker, so the key and the result
                    // use the updated range.
                    issue.UpdateRangeFromMarker();
                    var tuple = new IssueRangeTuple(issue.Provider, issue.Range);
                    // Among old issues with the same provider and range, only the first one is
                    // kept.
                    if (!hashSet.Contains(tuple))
                    {
                        result.Add(issue);
                        hashSet.Add(tuple);
                    }
                }
            }

            return result;
        }

        void CombineNewIssues(List<CodeIssue> result, IEnumerable<CodeIssue> newIssues, IssueRangeTupleHashSet hashSet)
        {
            if (newIssues == null)
                return;

            foreach (CodeIssue issue in newIssues)
            {
                var tuple = new IssueRangeTuple(issue.Provider, issue.Range);
                // New issues are never added to the set, so two identical new issues are both
                // kept; a new issue is dropped only when a kept old issue has the same key.
                if (!hashSet.Contains(tuple))
                    result.Add(issue);
            }
        }
    }
}
