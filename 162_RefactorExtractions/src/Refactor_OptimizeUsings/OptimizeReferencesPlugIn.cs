/*
 * A CodeRush plug-in for namespace references (usings/Imports) that offers an optimize
 * refactoring, a sort refactoring and a redundant-reference code issue. The optimize refactoring
 * deletes unused references and then reorders the rest. The sort refactoring offers alphabetical
 * and by-length orders as submenu items, and the issue check is handed to a searcher built with
 * the current options. The optimize path shares a cache of sorted unused-reference ranges, keyed
 * by file name and dropped whenever the refresh flag is set by document activation, deactivation,
 * parse or options change. Its availability checks are gated until the solution is parsed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Application = DevExpress.CodeRush.Core.CodeRush;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_OptimizeUsings
{
    public class OptimizeReferencesPlugIn : StandardPlugIn
    {
        #region Constants

        /// <summary>
        /// Line-count threshold for IsLargeFile; the comparison is inclusive, so a document of
        /// exactly 5000 lines counts as large.
        /// </summary>
        private const int INT_LargeFileLineCount = 5000;
        /// <summary>
        /// Fallback for the system-references sort setting, used by the sort provider only when
        /// _Options is null.
        /// </summary>
        private const bool BOOL_SortSystemReferences = true;
        private const bool BOOL_StoreSystemReference = true;

        /// <summary>
        /// Submenu captions for the sort provider; rpSortReferences_Apply matches the chosen item
        /// against STR_ByLength by name, so these strings double as mode keys.
        /// </summary>
        private const string STR_ByLength = "By Length";
        private const string STR_Alphabetically = "Alphabetically";

        #endregion

        #region Private vars

        /// <summary>
        /// Set only for the span of rpOptimizeUsings_Apply and reset to null in its finally block,
        /// so the helpers that read it run only inside an apply.
        /// </summary>
        private TextDocument _TextDocument;
        /// <summary>
        /// Holds the range computed by the latest preview request; an empty range stops the
        /// strikethrough painting.
        /// </summary>
        private SourceRange _PreviewRange;
        /// <summary>
        /// Gate for optimize availability and cache invalidation: set when the solution has been
        /// parsed, cleared after the solution closes.
        /// </summary>
        private bool _CanStartRefactoring;
        /// <summary>
        /// Starts true so the first availability check computes unused references instead of
        /// trusting an empty cache.
        /// </summary>
        private bool _NeedRefreshAvailability = true;
        private OptimizeReferencesOptions _Options;
        /// <summary>
        /// Logical ranges of unused references in _FileName, sorted ascending so they can be
        /// deleted from last to first.
        /// </summary>
        private SourceRangeCollection _UnusedReferences = new SourceRangeCollection();
        /// <summary>
        /// Name of the file whose unused ranges are cached; reset to null while recomputing and set
        /// again only when the computation finds references.
        /// </summary>
        private string _FileName;

        private RefactoringProvider rpOptimizeUsings;
        private IssueProvider cipRedundantNamespaceReferences;
        private RefactoringProvider rpSortReferences;
        private IContainer components;

        #endregion

        #region PlugIn

        /// <summary>
        /// Wires the providers, applies localized texts after they exist, loads stored options and
        /// listens for solution parsing.
        /// </summary>
        public OptimizeReferencesPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();

            _Options = LoadOptions();

            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
        }

        /// <summary>
        /// Detaching before attaching keeps a single subscription even though the constructor
        /// already attached one; removal works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
        }

        /// <summary>
        /// Detaches the handler so the static event no longer holds this plug-in after shutdown.
        /// </summary>
        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            base.FinalizePlugIn();
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpOptimizeUsings = new RefactoringProvider(this.components);
            this.cipRedundantNamespaceReferences = new IssueProvider(this.components);
            this.rpSortReferences = new RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpOptimizeUsings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantNamespaceReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpSortReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpOptimizeUsings
            //             
            this.rpOptimizeUsings.ActionHintText = "$Optimize References";
            this.rpOptimizeUsings.ApplicationSphere.CodeMoving = false;
            this.rpOptimizeUsings.ApplicationSphere.CodeSimplification = true;
            this.rpOptimizeUsings.ApplicationSphere.MemberSignature = false;
            this.rpOptimizeUsings.AutoActivate = true;
            this.rpOptimizeUsings.AutoUndo = true;
            this.rpOptimizeUsings.CodeIssueMessage = null;
            this.rpOptimizeUsings.Description = "$Optimizes list of usings";
            this.rpOptimizeUsings.Image = null;
            this.rpOptimizeUsings.NeedsSelection = false;
            this.rpOptimizeUsings.ParentMenu = null;
            this.rpOptimizeUsings.ProviderName = "Optimize Namespace References";
            this.rpOptimizeUsings.Register = true;
            this.rpOptimizeUsings.RequiresSubMenuChoice = false;
            this.rpOptimizeUsings.SupportsAsyncMode = true;
            this.rpOptimizeUsings.CheckAvailability += new CheckAvailabilityEventHandler(this.rpOptimizeUsings_CheckAvailability);
            this.rpOptimizeUsings.LanguageSupported += new LanguageSupportedEventHandler(this.rpOptimizeUsings_LanguageSupported);
            this.rpOptimizeUsings.Apply +=new ApplyRefactoringEventHandler(this.rpOptimizeUsings_Apply);
            this.rpOptimizeUsings.PreparePreview +=new PrepareRefactoringPreviewEventHandler(this.rpOptimizeUsings_PreparePreview);
            // 
            // cipRedundantNamespaceReferences
            // 
            this.cipRedundantNamespaceReferences.DefaultIssueType = CodeIssueType.DeadCode;
            this.cipRedundantNamespaceReferences.Description = "The namespace reference is redundant and can be removed, which may improve readabi" +
                "lity.";
            this.cipRedundantNamespaceReferences.ProviderName = "Redundant namespace reference";
            this.cipRedundantNamespaceReferences.Register = true;
            this.cipRedundantNamespaceReferences.LanguageSupported += new LanguageSupportedEventHandler(this.cipRedundantNamespaceReferences_LanguageSupported);
            this.cipRedundantNamespaceReferences.CheckCodeIssues +=new CheckCodeIssuesEventHandler(this.cipRedundantNamespaceReferences_CheckCodeIssues);
            // 
            // rpSortReferences
            // 
            this.rpSortReferences.ActionHintText = "Sort References";
            this.rpSortReferences.ApplicationSphere.CodeMoving = false;
            this.rpSortReferences.ApplicationSphere.CodeSimplification = false;
            this.rpSortReferences.ApplicationSphere.MemberSignature = false;
            this.rpSortReferences.AutoActivate = true;
            this.rpSortReferences.AutoUndo = true;
            this.rpSortReferences.CodeIssueMessage = null;
            this.rpSortReferences.Description = "Sorts namespace references in the current file.";
            this.rpSortReferences.Image = null;
            this.rpSortReferences.NeedsSelection = false;
            this.rpSortReferences.ParentMenu = null;
            this.rpSortReferences.ProviderName = "Sort Namespace References";
            this.rpSortReferences.Register = true;
            this.rpSortReferences.RequiresSubMenuChoice = false;
            this.rpSortReferences.SupportsAsyncMode = false;
            this.rpSortReferences.CheckAvailability +=new CheckAvailabilityEventHandler(this.rpSortReferences_CheckAvailability);
            this.rpSortReferences.Apply +=new ApplyRefactoringEventHandler(this.rpSortReferences_Apply);
            // 
            // PlugIn events
            // 
            this.TextDocumentActivated += new TextDocumentEventHandler(this.OptimizeReferencesPlugIn_TextDocumentActivated);
            this.TextDocumentDeactivated += new TextDocumentEventHandler(this.OptimizeReferencesPlugIn_TextDocumentDeactivated);
            this.AfterClosingSolution += new DefaultHandler(this.OptimizeReferencesPlugIn_AfterClosingSolution);
            this.OptionsChanged += new OptionsChangedEventHandler(this.OptimizeReferencesPlugIn_OptionsChanged);
            this.AfterParse +=new AfterParseEventHandler(this.OptimizeReferencesPlugIn_AfterParse);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpOptimizeUsings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipRedundantNamespaceReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpSortReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        #region Common

        /// <summary>
        /// Overwrites the designer texts of the optimize provider with the values from
        /// OptimizeReferences; it must run after InitializeComponent, which creates the provider.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpOptimizeUsings.Description = OptimizeReferences.Description;
            rpOptimizeUsings.DisplayName = OptimizeReferences.Name;
            rpOptimizeUsings.ActionHintText = OptimizeReferences.ActionHintText;
            rpOptimizeUsings.CodeIssueMessage = "Redundant namespace reference";
        }

        /// <summary>
        /// Starts from the default options and overlays the stored values; the storage object is
        /// disposed once loading ends.
        /// </summary>
        private OptimizeReferencesOptions LoadOptions()
        {
            var result = OptimizeReferencesOptions.Default;

            using (var store = OptOptimizeReferences.Storage)
            {
                result.Load(store);
            }

            return result;
        }

        /// <summary>
        /// A null argument leaves _TextDocument as it was, which after ClearVariables is null, so
        /// VariablesAreValid then stops the apply.
        /// </summary>
        private void InitializeVariables(ApplyRefactoringEventArgs ea)
        {
            if (ea == null)
                return;
            _TextDocument = ea.TextDocument;
        }

        private void ClearVariables()
        {
            _TextDocument = null;
        }

        private bool VariablesAreValid()
        {
            return _TextDocument != null;
        }

        /// <summary>
        /// Returns the active LanguageElement itself if at namespace reference, otherwise its parent.
        /// </summary>
        /// <param name="active">Active element</param>
        /// <returns>Active namespace reference wrapped in LanguageElement </returns>
        private LanguageElement GetActiveNamespaceReference(LanguageElement active)
        {
            // Resolves the namespace reference at the caret: the element itself, an enclosing
            // reference, or for XAML/HTML the attribute itself when it maps to a namespace
            // reference.
            if (active == null)
                return null;

            if (active is NamespaceReference)
                return (NamespaceReference)active;

            var result = active.GetParent(LanguageElementType.NamespaceReference) as NamespaceReference;
            if (result != null)
                return result;

            // in xaml/html file active element may be an attribute of a tag, which is different from namespace reference
            var htmlAttribute = active as HtmlAttribute;
            var xamlReference = NamespaceReferencesHelper.GetXamlNamespaceReference(htmlAttribute);
            if (xamlReference != null)
                return active;

            return null;
        }

        /// <summary>
        /// Maps each element to its logical range; elements with no language element, or with an
        /// empty range, are skipped. Null input returns null, otherwise the result may be empty.
        /// </summary>
        private SourceRangeCollection GetRangesToReplace(IEnumerable<IElement> references, SourceFile file)
        {
            if (references == null)
                return null;

            var isXaml = SourceModelUtils.IsXamlFile(file);

            SourceRangeCollection result = new SourceRangeCollection();

            foreach (IElement item in references)
            {
                LanguageElement itemLE = item.ToLanguageElement();

                SourceRange range = SourceRange.Empty;

                // if it's not already a LanguageElement and it's a xaml file, try to create a LanguageElement from a tag
                if (itemLE == null && isXaml)
                {
                    itemLE = XamlNamespaceHelper.GetHtmlAttribute(file, item);
                }

                // if we've got a LanguageElement finally, the calculate the range of namespace reference
                if (itemLE != null)
                {
                    range = itemLE.Range.LogicalRange;
                    if (range.IsEmpty == false)
                        result.Add(range);
                }
            }

            return result;
        }

        /// <summary>
        /// If the current member is allowed to use 'System' name in short form only.
        /// 
        /// Note: it's ok only within its scope.
        /// </summary>
        private void DoNotConsiderSystem(LanguageElementCollection references)
        {
            int count = references.Count;
            for (int i = 0; i < count; i++)
            {
                if (references[i].Name == "System")
                {
                    references.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Generates offsets for unused namespace references in file.
        /// Uses/Imports list redundant namespace references should be in the same order as in File.
        /// </summary>
        /// <param name="file">DevExpress representation of file</param>
        /// <returns><c>true</c> if the file has unused namespace references, <c>false</c> otherwise.</returns>
        private bool HasUnusedNamespaceReferences(SourceFile file)
        {
            // Null file means nothing to remove.
            if (file == null)
                return false;

            // Recomputes when the flag is set or another file is asked for; otherwise answers from
            // the cache. When no unused references exist it returns before restoring _FileName, so
            // the next call for that file computes again.
            if (_NeedRefreshAvailability || _FileName != file.Name)
            {
                _NeedRefreshAvailability = false;
                _UnusedReferences.Clear();
                    _FileName = null; // bug DX 13443 VSPackage-1261: wait until SourceFile object of namespace reference is real, see SingleFileSetup.OnFileParsedFromString

                IEnumerable<IElement> references = NamespaceReferencesHelper.GetUnusedReferences(file, _Options);
                if (references == null || !references.Any())
                    return false;

                SourceRangeCollection result = GetRangesToReplace(references, file);
                if (result != null)
                {
                    // Sorting is required by ReplaceTextFromRanges, which deletes from the last
                    // range back to the first.
                    result.Sort();
                    _UnusedReferences = result;
                }
            }

            // Records the file so later calls for it reuse _UnusedReferences.
            _FileName = file.Name;
            return (_UnusedReferences != null && _UnusedReferences.Count > 0);
        }

        /// <summary>
        /// Checks if document is large file
        /// </summary>
        /// <param name="document">Document</param>
        /// <returns><c>true</c> if large file, <c>false</c> otherwise, also <c>false</c> if <paramref name="document"/> is <c>null</c></returns>
        private bool IsLargeFile(TextDocument document)
        {
            if (document == null)
                return false;
            // Example: with 4999 lines this returns false, with 5000 lines true.
            return document.LineCount >= INT_LargeFileLineCount;
        }

        /// <summary>
        /// Returns None for no element, single-file mode or an active selection; otherwise it needs
        /// a reference at the caret unless running as a nested provider.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs args)
        {
            var result = RefactoringAvailability.None;

            LanguageElement active = args.Element;
            if (active == null || args.InSingleFile || args.SelectionExists)
                return result;

            LanguageElement activeNamespaceReference = GetActiveNamespaceReference(active);

            // refactoring available 
            // 1) within namespace reference
            // 2) if namespace references are movable by sort
            // 3) if namespace references are movable by code style (if the feature is enabled in options)
            // 4) has unused namespace references

            // check only if at namespace reference or when used as nested refactoring - so no performace impact in method files
            if (activeNamespaceReference == null && !rpOptimizeUsings.IsNestedProvider)
                return result;

            // The active element may itself be the file node.
            var file = active as SourceFile;
            if (file == null)
                file = active.FileNode;

            // Reordering is checked first, so the refactoring can be offered without computing
            // unused references; the code-style location is consulted only when that option is on.
            if (SortReferencesHelper.CanMoveReferences(file, _Options.SortMode, _Options.SortSystemReferences)
                || (_Options.UseCodeStyleToMove && SortReferencesHelper.CanMoveReferences(file, DevExpress.CodeRush.Core.CodeRush.CodeStyle.NamespaceReferencesLocation)))
            {
                return RefactoringAvailability.Available;
            }

            if (HasUnusedNamespaceReferences(file))
            {
                return RefactoringAvailability.Available;
            }

            return result;
        }

        /// <summary>
        /// Empty ranges are ignored, so skipped entries cost nothing.
        /// </summary>
        private void ReplaceTextFromRange(SourceRange range)
        {
            if (range.IsEmpty)
                return;

            // The line is captured before deletion because the range is no longer valid
            // afterwards.
            int topLine = range.Start.Line;

            // Example: deleting the whole text of "using System.Text;" leaves its line blank, so
            // the blank line is removed too.
            _TextDocument.DeleteText(range);
            // if line is empty then delete it because the text was deleted from its beginning to its end
            if (_TextDocument.GetLine(topLine).Trim() == String.Empty)
                _TextDocument.DeleteLine(topLine);
        }

        /// <summary>
        /// Null or empty input deletes nothing.
        /// </summary>
        private void ReplaceTextFromRanges(SourceRange[] ranges)
        {
            if (ranges == null || ranges.Length == 0)
                return;

            // replace text in reverse order, so offsets are not changed, because they are not recalculated.
            for (int i = ranges.Length - 1; i >= 0; i--)
            {
                ReplaceTextFromRange(ranges[i]);
            }
        }

        private void ApplyRefactoring()
        {
            // Reads options from storage again instead of using _Options.
            OptimizeReferencesOptions currentOptions = LoadOptions();

            SourceFile file = _TextDocument.FileNode as SourceFile;

            // HasUnusedNamespaceReferences runs first, so _UnusedReferences is refreshed for this
            // file before it is copied; the apply stops only if nothing is unused and nothing
            // would move.
            if (!HasUnusedNamespaceReferences(file)
                && !SortReferencesHelper.CanMoveReferences(file, currentOptions.SortMode, currentOptions.SortSystemReferences)
                && (!currentOptions.UseCodeStyleToMove || !SortReferencesHelper.CanMoveReferences(file, DevExpress.CodeRush.Core.CodeRush.CodeStyle.NamespaceReferencesLocation)))
                return;

            // The cache is copied to an array; when no reference is unused the copy is empty and
            // no text is deleted.
            SourceRange[] ranges = new SourceRange[_UnusedReferences.Count];
            _UnusedReferences.CopyTo(ranges, 0);
            ReplaceTextFromRanges(ranges);

            // Sorting runs after deletion so it sees only the remaining references.
            SortReferencesHelper.SortReferences(_TextDocument, currentOptions.SortMode, currentOptions.SortSystemReferences, currentOptions.UseCodeStyleToMove, DevExpress.CodeRush.Core.CodeRush.CodeStyle.NamespaceReferencesLocation);
        }

        /// <summary>
        /// Spans from the start of the first reference to the end of the last one; missing
        /// document, file or references yield an empty range.
        /// </summary>
        private SourceRange GetTotalRangeToPreview(PrepareContentPreviewEventArgs ea)
        {
            if (ea == null || ea.TextDocument == null)
                return SourceRange.Empty;

            SourceFile file = ea.TextDocument.FileNode as SourceFile;
            if (file == null)
                return SourceRange.Empty;

            LanguageElementCollection references = NamespaceReferencesHelper.GetNamespaceReferencesFromFile(file, true);
            if (references == null || references.Count == 0)
                return SourceRange.Empty;
            LanguageElement firstReference = references[0];
            LanguageElement lastReference = references[references.Count - 1];
            SourceRange result = new SourceRange(firstReference.Range.Start, lastReference.Range.End);

            return result.LogicalRange;
        }

        private void PaintPreview(PrepareContentPreviewEventArgs ea)
        {
            // Recomputes only when no file is cached or the cached name differs from the
            // document's full name; otherwise the cached ranges are painted.
            if (string.IsNullOrEmpty(_FileName) || _FileName != ea.TextDocument.FullName)
            {
                if (!HasUnusedNamespaceReferences(ea.TextDocument.FileNode as SourceFile))
                    return;
            }

            if (_UnusedReferences == null || _UnusedReferences.Count == 0)
                return;
            // Each unused reference is struck through in the preview, showing what the apply would
            // delete.
            foreach (SourceRange item in _UnusedReferences)
            {
                ea.AddStrikethrough(item);
            }
        }

        #endregion

        #region RefactoringProvider

        private void rpOptimizeUsings_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Supported language IDs: CSharp, C/C++, Basic and XAML.
            ea.Handled = ea.LanguageID == "CSharp"
                || ea.LanguageID == "C/C++"
                || ea.LanguageID == "Basic"
                || ea.LanguageID == "XAML";
        }

        private void rpOptimizeUsings_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Defaults to None so nothing is offered before the solution has been parsed.
            ea.Availability = RefactoringAvailability.None;

            if (_CanStartRefactoring)
            {
                ea.Availability = GetAvailability(ea);
            }
        }

        private void rpOptimizeUsings_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            InitializeVariables(ea);

            // The finally block clears _TextDocument even if the apply throws.
            try
            {
                if (VariablesAreValid())
                {
                    ApplyRefactoring();
                }
            }
            finally
            {
                ClearVariables();
            }
        }

        void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true; // if solution parsed then refactoring may start
        }

        void OptimizeReferencesPlugIn_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }

        void OptimizeReferencesPlugIn_TextDocumentActivated(TextDocumentEventArgs ea)
        {
            if (_CanStartRefactoring == false)
                return;

            // Switching documents makes the cache stale; clearing the flag path forces the next
            // check to recompute.
            _NeedRefreshAvailability = true;

            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        void OptimizeReferencesPlugIn_TextDocumentDeactivated(TextDocumentEventArgs ea)
        {
            if (_CanStartRefactoring == false)
                return;

            _NeedRefreshAvailability = true;

            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        void OptimizeReferencesPlugIn_AfterParse(AfterParseEventArgs ea)
        {
            if (_CanStartRefactoring == false)
                return;

            // Only a parse of the active document invalidates the cache.
            TextDocument td = Application.Documents.ActiveTextDocument;
            if (td == null || ea.TextDocument != td)
                return;

            _NeedRefreshAvailability = true;

            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        void rpOptimizeUsings_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            _PreviewRange = GetTotalRangeToPreview(ea);
            if (_PreviewRange.IsEmpty)
                return;

            PaintPreview(ea);
        }

        private void OptimizeReferencesPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Ignores changes to other options pages.
            if (ea.OptionsPages.Contains(OptOptimizeReferences.FullPath) == false)
                return;

            // Reloads options and drops the cache, since the unused set depends on the options.
            _Options = LoadOptions();
            _NeedRefreshAvailability = true;

            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        /// <summary>
        /// Calculates issues
        /// </summary>
        /// <param name="sender">Raised provider</param>
        /// <param name="ea">Event arguments</param>
        private void cipRedundantNamespaceReferences_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            // A fresh searcher per check always sees the current _Options.
            new RedundantNamespaceReferenceSearcher() { Options = _Options }.CheckCodeIssues(ea);
        }

        private void rpSortReferences_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            //// CSBugFix T963213 Optimize References checks if selection included everything in namespace reference instead checking active element
            LanguageElement activeNamespaceReference = GetActiveNamespaceReference(ea.Element);
            if (activeNamespaceReference == null)
                return;

            // References are collected from the parent of the active reference (for example an
            // enclosing block), or from the file node when it has no parent.
            LanguageElementCollection references = NamespaceReferencesHelper.GetNamespaceReferencesFromNode((activeNamespaceReference.Parent != null) ? activeNamespaceReference.Parent : activeNamespaceReference.FileNode, false);
            if (references == null)
                return;

            // RefactoringAvailable: Sort items only if possible. Don't check directives in the file, but existence of at least 1 compilerdirective line
            if (SortReferencesHelper.CompilerDirectivesExist(ea.TextDocument, references))
                return;

            bool sortsSystemReferences = (_Options != null) ? _Options.SortSystemReferences : BOOL_SortSystemReferences;
            //// CSBugFix T976212 Sorting by Alphabetically and By Length in one submenu, that is not clear
            // display both sorting types if possible in submenu

            bool sortAlphabetically = SortReferencesHelper.CanSortReferences(references, NamespaceReferencesSortMode.ByAlphabet, sortsSystemReferences, false);
            if (sortAlphabetically)
                ea.AddSubMenuItem(STR_Alphabetically);

            bool sortByLength = SortReferencesHelper.CanSortReferences(references, NamespaceReferencesSortMode.ByLength, sortsSystemReferences, false);
            if (sortByLength)
                ea.AddSubMenuItem(STR_ByLength);

            ea.Available = sortAlphabetically || sortByLength;
        }

        private void rpSortReferences_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Alphabetical is used unless the By Length item was chosen, including when no submenu
            // item was selected.
            NamespaceReferencesSortMode sortMode = NamespaceReferencesSortMode.ByAlphabet;
            SubMenuItem item = ea.SelectedSubMenuItem;
            if (item != null && item.Name == STR_ByLength)
                sortMode = NamespaceReferencesSortMode.ByLength;

            bool sortsSystemReferences = (_Options != null) ? _Options.SortSystemReferences : BOOL_SortSystemReferences;
            // The final false keeps code-style moves out of this plain sort.
            SortReferencesHelper.SortReferences(ea.TextDocument, sortMode, sortsSystemReferences, false, Application.CodeStyle.NamespaceReferencesLocation);
        }

        private void cipRedundantNamespaceReferences_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Same four languages as the optimize provider.
            ea.Handled = ea.LanguageID == "CSharp"
                || ea.LanguageID == "C/C++"
                || ea.LanguageID == "Basic"
                || ea.LanguageID == "XAML";
        }

        #endregion        
    }
}
