/*
 * Collects the code issues a provider reports while checking one scope element, and gives that
 * provider helpers to walk and resolve the scope. The many AddIssue, AddWarning, AddError,
 * AddHint, AddSmell and AddDeadCode overloads all end in AddIssue(CodeIssue). That method fills in
 * a missing language ID from the scope and a zero metric weight from the provider, then appends
 * the issue to a lazily created list. The resolved scope, the declaration-to-reference map and the
 * scope language are computed on first request and cached in fields. SetValues resets all of these
 * so one instance can be reused for another provider and scope.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class CheckCodeIssuesEventArgs : EventArgs
    {
        private IElement _Scope;
        private CodeIssueProvider _Provider;
        private List<CodeIssue> _Issues;
        private ScopeResolveResult _ResolvedScope;
        private Dictionary<IElement, List<IElement>> _ScopeMapping;
        private string _ScopeLanguage;

        public CheckCodeIssuesEventArgs(CodeIssueProvider provider, IElement scope)
        {
            SetValues(provider, scope);
        }

        /// <summary>
        /// Groups the resolved references by the declaration they point to. For example, references
        /// r1 and r2 to field f and r3 to method M give {f: [r1, r2], M: [r3]}. References with no
        /// declaration are skipped, and each list keeps the collection's order. The result is null
        /// when the resolve result or its References is null, and an empty dictionary when there
        /// are no references.
        /// </summary>
        private Dictionary<IElement, List<IElement>> GetScopeDeclarationReferenceMapping(ScopeResolveResult resolved)
        {
            if (resolved == null)
                return null;
            ResolvedReferenceCollection resolvedRefs = resolved.References;
            if (resolvedRefs == null)
                return null;
            Dictionary<IElement, List<IElement>> refMap = new Dictionary<IElement, List<IElement>>();
            int resultCount = resolvedRefs.Count;
            for (int i = 0; i < resultCount; i++)
            {
                ResolvedReference result = resolvedRefs[i];
                IElement declaration = result.Declaration;
                if (declaration == null)
                    continue;
                List<IElement> refList = null;
                if (!refMap.ContainsKey(declaration))
                {
                    refList = new List<IElement>();
                    refMap.Add(declaration, refList);
                }
                else
                    refList = refMap[declaration];
                refList.Add(result.Reference);
            }
            return refMap;
        }

        /// <summary>
        /// Created on first access; ClearIssues and SetValues null the field so the next access
        /// starts a fresh list.
        /// </summary>
        private List<CodeIssue> IssuesList
        {
            get
            {
                if (_Issues == null)
                    _Issues = new List<CodeIssue>();
                return _Issues;
            }
        }

        /// <summary>
        /// Asks the language service once and caches the answer; a null or empty result is
        /// requested again on the next access.
        /// </summary>
        private string ScopeLanguage
        {
            get
            {
                if (string.IsNullOrEmpty(_ScopeLanguage))
                    _ScopeLanguage = ParserServices.LanguageService.GetLanguageID(_Scope);
                return _ScopeLanguage;
            }
        }

        /// <summary>
        /// Resets every cached value so a reused instance carries no issues, resolution, mapping or
        /// language from the previous scope.
        /// </summary>
        internal void SetValues(CodeIssueProvider provider, IElement scope)
        {
            _Issues = null;
            _Provider = provider;
            _Scope = scope;
            _ResolvedScope = null;
            _ScopeLanguage = null;
            _ScopeMapping = null;
        }

        /// <summary>
        /// Releases the provider, scope, issue list and resolution result held by this instance.
        /// </summary>
        internal void ClearValues()
        {
            _Issues = null;
            _Provider = null;
            _Scope = null;
            _ResolvedScope = null;
        }

        /// <summary>
        /// Lets a caller supply a resolution already computed, so ResolveScope returns it instead
        /// of resolving again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetResolvedScope(ScopeResolveResult resolvedScope)
        {
            _ResolvedScope = resolvedScope;
        }

        /// <summary>
        /// Null issues are ignored. An empty language ID is taken from the scope. A zero weight is
        /// replaced by the provider's nonzero weight; for example, issue weight 0 with provider
        /// weight 2.5 becomes 2.5. This path adds the issue even when no provider is set.
        /// </summary>
        public void AddIssue(CodeIssue issue)
        {
            if (issue == null)
                return;
            if (string.IsNullOrEmpty(issue.LanguageID))
                issue.LanguageID = this.ScopeLanguage;
            if (issue.MetricWeight == 0 && _Provider != null && (_Provider.MetricWeight != 0))
                issue.MetricWeight = _Provider.MetricWeight;
            IssuesList.Add(issue);
        }

        /// <summary>
        /// Each shorter overload forwards with one more default: null message, null data, empty
        /// highlight range, zero weight, null language, then empty description.
        /// </summary>
        public void AddIssue(CodeIssueType issueType, SourceRange range)
        {
            this.AddIssue(issueType, range, null);
        }

        public void AddIssue(CodeIssueType issueType, SourceRange range, string message)
        {
            this.AddIssue(issueType, range, message, null);
        }

        public void AddIssue(CodeIssueType issueType, SourceRange range, string message, object data)
        {
            this.AddIssue(issueType, range, SourceRange.Empty, message, data);
        }

        public void AddIssue(CodeIssueType issueType, SourceRange range, SourceRange highlightRange, string message, object data)
        {
            this.AddIssue(range, highlightRange, message, 0, data);
        }

        public void AddIssue(SourceRange range, SourceRange highlightRange, string message, double metricWeight, object data)
        {
            this.AddIssue(range, highlightRange, message, null, metricWeight, data);
        }

        public void AddIssue(SourceRange range, SourceRange highlightRange, string message, string languageID, double metricWeight, object data)
        {
            this.AddIssue(range, highlightRange, message, string.Empty, languageID, metricWeight, data);
        }

        /// <summary>
        /// Adds nothing when no provider is set. A null or empty language ID falls back to
        /// ScopeLanguage, and a weight of 0 falls back to the provider's weight before the issue is
        /// built and passed to AddIssue(CodeIssue).
        /// </summary>
        public void AddIssue(SourceRange range, SourceRange highlightRange, string message, string description, string languageID, double metricWeight, object data)
        {
            if (_Provider == null)
                return;
            languageID = string.IsNullOrEmpty(languageID) ? this.ScopeLanguage : languageID;
            metricWeight = (metricWeight == 0) ? _Provider.MetricWeight : metricWeight;
            CodeIssue issue = new CodeIssue(Provider, range, highlightRange, message, description, languageID, metricWeight, data);
            AddIssue(issue);
        }

        public void AddWarning(SourceRange range, string message)
        {
            object data = null;
            this.AddWarning(range, message, data);
        }

        public void AddWarning(SourceRange range, string message, object data)
        {
            this.AddIssue(CodeIssueType.Warning, range, message, data);
        }

        /// <summary>
        /// Uses the same range as the highlight range and passes weight 0, so the provider's weight
        /// is applied.
        /// </summary>
        public void AddWarning(SourceRange range, string message, string description)
        {
            this.AddIssue(range, range, message, description, null, 0, null);
        }

        public void AddError(SourceRange range, string message)
        {
            object data = null;
            this.AddError(range, message, data);
        }

        public void AddError(SourceRange range, string message, object data)
        {
            this.AddIssue(CodeIssueType.Error, range, message, data);
        }

        public void AddHint(SourceRange range, string message)
        {
            object data = null;
            this.AddHint(range, message, data);
        }

        public void AddHint(SourceRange range, string message, object data)
        {
            this.AddIssue(CodeIssueType.Hint, range, message, data);
        }

        public void AddHint(SourceRange range, SourceRange highlightRange, string message, object data)
        {
            this.AddIssue(CodeIssueType.Hint, range, highlightRange, message, data);
        }

        public void AddSmell(SourceRange range, string message, double score)
        {
            object data = null;
            this.AddSmell(range, message, data, score);
        }

        /// <summary>
        /// The score goes straight into the CodeSmell. Language and weight defaults are still
        /// filled by AddIssue(CodeIssue).
        /// </summary>
        public void AddSmell(SourceRange range, string message, object data, double score)
        {
            var issue = new CodeSmell(Provider, range, message, data, score);
            AddIssue(issue);
        }

        public void AddDeadCode(SourceRange range, string message)
        {
            object data = null;
            this.AddDeadCode(range, message, data);
        }

        public void AddDeadCode(SourceRange range, string message, object data)
        {
            this.AddIssue(CodeIssueType.DeadCode, range, message, data);
        }

        public void ClearIssues()
        {
            _Issues = null;
        }

        /// <summary>
        /// A source file is resolved through the proxy from GetSourceFileProxy; any other element
        /// is resolved as it is.
        /// </summary>
        private IElement GetScopeToResolve()
        {
            SourceFile sourceFile = _Scope as SourceFile;
            if (sourceFile != null)
                return sourceFile.GetSourceFileProxy();
            else
                return this.Scope;
        }

        /// <summary>
        /// The first call resolves only deep references through a declaration reference filter and
        /// caches the result. Later calls return the cache; a null result is not cached, so it is
        /// resolved again next time.
        /// </summary>
        public ScopeResolveResult ResolveScope()
        {
            if (_ResolvedScope == null)
            {
                var filter = new DeclarationReferenceFilter();
                ScopeReferencesFlags flags = ScopeReferencesFlags.DeepReferencesOnly;
                var resolver = new ScopeReferencesResolver(filter, flags);
                IElement scopeToResolve = GetScopeToResolve();
                _ResolvedScope = resolver.Resolve(scopeToResolve, true);
            }
            return _ResolvedScope;
        }

        /// <summary>
        /// Built from ResolveScope once and cached. If resolution yields null, the field stays null
        /// and the next call tries again.
        /// </summary>
        public Dictionary<IElement, List<IElement>> GetScopeDeclarationReferenceMapping()
        {
            if (_ScopeMapping == null)
            {
                ScopeResolveResult resolvedScope = this.ResolveScope();
                if (resolvedScope != null)
                    _ScopeMapping = GetScopeDeclarationReferenceMapping(resolvedScope);
            }
            return _ScopeMapping;
        }

        /// <summary>
        /// A null-tolerant wrapper that returns null for a null element.
        /// </summary>
        public IElement GetDeclaration(IElement element)
        {
            if (element == null)
                return null;
            return element.GetDeclaration(false);
        }
        /// <summary>
        /// Returns false for a null element or when the CodeRush.Issues service is null; otherwise
        /// it asks that service about this provider and element.
        /// </summary>
        public bool IsSuppressed(IElement element)
        {
            if (element == null)
                return false;
            return CodeRush.Issues != null && CodeRush.Issues.IsSuppressed(Provider, element);
        }

        public IEnumerable<IElement> GetEnumerable(IElement element)
        {
            return this.GetEnumerable(element, (IElementFilter)null);
        }

        public IEnumerable<IElement> GetEnumerable(IElement element, IElementFilter filter)
        {
            return SourceModelUtils.GetElementEnumerator(element, filter);
        }

        /// <summary>
        /// Enumerates the current Scope, keeping only elements of the given types.
        /// </summary>
        public IEnumerable<IElement> GetEnumerable(params LanguageElementType[] args)
        {
            return this.GetEnumerable(Scope, args);
        }

        public IEnumerable<IElement> GetEnumerable(IElement scope, params LanguageElementType[] args)
        {
            // The filter gets its own copy of the type array, so later changes to the caller's
            // array do not reach it.
            LanguageElementType[] types = new LanguageElementType[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                types[i] = args[i];
            }
            return this.GetEnumerable(scope, new ElementTypeFilter(types));
        }

        public LanguageElement ConvertToLanguageElement(IElement element)
        {
            if (element == null)
                return null;
            return element.ToLanguageElement();
        }

        public IElement Scope
        {
            get { return _Scope; }
        }

        /// <summary>
        /// Returns the live list. ClearIssues replaces the list rather than emptying it, so an
        /// enumerable obtained earlier still holds the old issues.
        /// </summary>
        public IEnumerable<CodeIssue> Issues
        {
            get { return IssuesList; }
        }

        /// <summary>
        /// Setting the provider resets nothing else. Issues added afterwards take their default
        /// weight from the new provider.
        /// </summary>
        public CodeIssueProvider Provider
        {
            get { return _Provider; }
            set { _Provider = value; }
        }
    }
}
