/*
 * Registers a CodeRush search provider that finds references to a namespace in C#, Visual Basic,
 * C/C++ and XAML. InitializeComponent creates the provider and wires its events, which are the
 * plug-in's only entry points. The availability check, the full search and the preview search all
 * first resolve the namespace at the caret through GetNamespaceDeclaration; XAML attributes take a
 * separate string-based path. GetRanges then gathers that namespace's declarations from every
 * project in the active solution, plus its references inside the search scope. Availability is
 * refused for namespaces from referenced assemblies, and for the Visual Basic "My" namespace,
 * whenever the request wants only project declarations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;

namespace ObreRio.Searchers
{
    public class NamespaceSearcherPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Created and configured in InitializeComponent; its event handlers route every search
        /// request into this class.
        /// </summary>
        private SearchProvider spNamespace;

        public NamespaceSearcherPlugIn()
        {
            // Builds the search provider and attaches its handlers at construction, before any
            // event can arrive.
            InitializeComponent();
        }

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The BeginInit and EndInit calls bracket the property and event setup on both the
        /// provider and the plug-in. The provider is enabled for registration, navigation and
        /// renaming.
        /// </summary>
        private void InitializeComponent()
        {
            spNamespace = new SearchProvider();
            ((ISupportInitialize)spNamespace).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            spNamespace.Description = "";
            spNamespace.ProviderName = "Namespace References Searcher";
            spNamespace.Register = true;
            spNamespace.UseForNavigation = true;
            spNamespace.UseForRenaming = true;
            spNamespace.GetRangeToSelect += new GetRangeToSelectEventHandler(spNamespace_GetRangeToSelect);
            spNamespace.SearchPreviewReferences += new SearchPreviewReferencesEventHandler(spNamespace_SearchPreviewReferences);
            spNamespace.LanguageSupported += new LanguageSupportedEventHandler(spNamespace_LanguageSupported);
            spNamespace.CheckAvailability += new CheckSearchAvailabilityEventHandler(spNamespace_CheckAvailability);
            spNamespace.SearchReferences += new SearchReferencesEventHandler(spNamespace_SearchReferences);
            ((ISupportInitialize)spNamespace).EndInit();
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Returns true only in Visual Basic, for a namespace named "My" (case-insensitive) that is
        /// either top-level or sits directly under the project's root namespace. For example, with
        /// root namespace "Acme", Acme.My gives true and Other.My gives false.
        /// </summary>
        private bool IsMyNamespace(INamespaceElement nsp)
        {
            if (nsp == null)
                return false;

            // A namespace whose Project is not a ProjectElement has no root namespace to compare,
            // so it is treated as not "My".
            ProjectElement element_project = nsp.Project as ProjectElement;
            if (element_project == null)
                return false;

            string rootnamespace = element_project.RootNamespace;
            INamespaceElement parent_nsp = nsp.ParentNamespace;

            ILanguageService language_service = ParserServices.LanguageService;
            return (language_service.IsBasic && String.Compare(nsp.Name, "My", true) == 0 &&
                (parent_nsp == null || String.Compare(parent_nsp.Name, rootnamespace, true) == 0));
        }

        private IElementCollection GetAllNamespacesFromSolution(INamespaceElement nsp)
        {
            return GetAllNamespacesFromSolution(nsp, false);
        }

        /// <summary>
        /// Looks up the namespace's full name in each project of the active solution and collects
        /// one element per project where it is found, so the result can be empty. Returns null when
        /// the namespace is null or no solution is active. checkAssemblies is passed straight to
        /// FindElementByFullName; the one-argument overload passes false.
        /// </summary>
        private IElementCollection GetAllNamespacesFromSolution(INamespaceElement nsp, bool checkAssemblies)
        {
            if (nsp == null)
                return null;

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return null;

            string nsp_fullname = nsp.FullName;
            IElementCollection collection = new IElementCollection();

            foreach (ProjectElement project in solution.AllProjects)
            {
                INamespaceElement nsp_project = project.FindElementByFullName(nsp_fullname, checkAssemblies, true) as INamespaceElement;
                if (nsp_project != null)
                    collection.Add(nsp_project);
            }

            return collection;
        }

        /// <summary>
        /// Accepts only attributes whose name contains ':' and whose value contains '.'. The part
        /// after the last dot is dropped. For the value "Acme.Controls.Button" the namespace text
        /// is "Acme.Controls", and the 7 characters of ".Button" are removed.
        /// </summary>
        private INamespaceElement GetNamespaceDeclarationFromHtmlAttribute(HtmlAttribute attr, SourcePoint caret,
            SourceRange selection, bool selectionExists)
        {
            if ((attr == null) || String.IsNullOrEmpty(attr.Name) || !attr.Name.Contains(":") ||
                String.IsNullOrEmpty(attr.Value) || !attr.Value.Contains(".")) return null;

            string attr_value = attr.Value;
            string value = attr_value.Substring(0, attr_value.LastIndexOf('.'));
            if (String.IsNullOrEmpty(value)) return null;

            SourceRange value_range = attr.ValueRange;
            // Keeps the start of the value range and moves its end back on the end line by the
            // number of removed characters. The caret must fall inside the shortened range, and
            // any selection must equal it exactly.
            value_range = new SourceRange(value_range.Start, new SourcePoint(value_range.End.Line, value_range.End.Offset - (attr_value.Length - value.Length)));
            if (!value_range.Contains(caret)) return null;
            if (selectionExists && (selection != value_range)) return null;

            return CodeRush.Source.GetDeclaration(attr, value) as INamespaceElement;
        }

        /// <summary>
        /// Returns true when the namespace itself comes from a referenced assembly or has no
        /// project. It also returns true when any same-named namespace, found with assemblies
        /// included, comes from a referenced assembly.
        /// </summary>
        private bool IsInReferencedAssembly(INamespaceElement nsp)
        {
            if (nsp == null)
                return false;

            if (nsp.InReferencedAssembly || (nsp.Project == null))
                return true;

            IElementCollection namespaces = GetAllNamespacesFromSolution(nsp, true);
            if (namespaces != null)
                foreach (IElement element in namespaces)
                    if (element.InReferencedAssembly)
                        return true;

            return false;
        }

        /// <summary>
        /// XAML attributes are resolved from their text. Any other element is resolved by
        /// SearcherHelper to the declaration for the active node, then to that declaration's
        /// project-cache entry.
        /// </summary>
        private INamespaceElement GetNamespaceDeclaration(LanguageElement element, SourcePoint caret,
            SourceRange selection, bool selectionExists, bool isXamlLanguage)
        {
            if (element == null) return null;

            if ((element is HtmlAttribute) && isXamlLanguage)
                return GetNamespaceDeclarationFromHtmlAttribute(element as HtmlAttribute,
                    caret, selection, selectionExists);

            IElement active = SearcherHelper.GetDeclarationForActiveNode(element, true);
            return SearcherHelper.GetDeclarationFromProjectCache(element, active) as INamespaceElement;
        }

        /// <summary>
        /// The checks run in this order: macro calls are rejected, the namespace must resolve, then
        /// the OnlyProjectDeclaration filters apply. In XAML the search is then always offered;
        /// elsewhere it is offered only when the active name contains the selection.
        /// </summary>
        private bool IsAvailable(CheckSearchAvailabilityEventArgs ea)
        {
            if (ea == null || ea.InMacroCall)
                return false;

            // This is an exact, case-sensitive match on the language ID.
            bool isXamlLanguage = (ea.ActiveLanguage == "XAML");

            LanguageElement active = ea.CodeActive;
            SourcePoint caret = ea.Caret;
            SourceRange selection = ea.SelectionRange;
            bool selectionExists = ea.SelectionExists;

            INamespaceElement nsp = GetNamespaceDeclaration(active, caret, selection,
                selectionExists, isXamlLanguage);
            if (nsp == null)
                return false;

            if (IsInReferencedAssembly(nsp) && ea.OnlyProjectDeclaration)
                return false;

            if (IsMyNamespace(nsp) && ea.OnlyProjectDeclaration)
                return false;

            return (ea.ActiveLanguage == "XAML") || ea.CodeActiveNameContainsSelection;
        }

        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references,
            SourcePoint caret, SourceRange selection, bool selectionExists, bool isXamlLanguage)
        {
            return GetRanges(element, references, caret, selection, selectionExists, isXamlLanguage, false);
        }

        /// <summary>
        /// Returns an empty collection when either the search scope or the namespace cannot be
        /// resolved. Each solution-wide declaration becomes a range, and is added to references
        /// when that collection is given. Only after that does SearcherHelper add the reference
        /// ranges within the scope.
        /// </summary>
        private FileSourceRangeCollection GetRanges(LanguageElement element, IElementCollection references,
            SourcePoint caret, SourceRange selection, bool selectionExists, bool isXamlLanguage, bool isPreview)
        {
            FileSourceRangeCollection ranges = new FileSourceRangeCollection();
            LanguageElement active = SearcherHelper.GetSearchScope(element, isPreview);
            INamespaceElement nsp = GetNamespaceDeclaration(element, caret, selection,
                selectionExists, isXamlLanguage);

            if ((active == null) || (nsp == null))
                return ranges;

            IElementCollection namespaces = GetAllNamespacesFromSolution(nsp);
            if (namespaces != null)
                foreach (IElement elm in namespaces)
                {
                    SearcherHelper.AddRange(ranges, elm);
                    if (references != null)
                        references.Add(elm);
                }

            SearcherHelper.AddReferenceRanges(ranges, references, nsp, active, isPreview);

            return ranges;
        }

        /// <summary>
        /// For a Namespace, only the last dotted segment is selected, measured on the name returned
        /// by ReplaceAccessOperators. For "Acme.Controls" (length 13, last dot at 4), start = end -
        /// 9 + 1 = end - 8, which covers "Controls". With no dot, pos is -1 and the whole name is
        /// selected.
        /// </summary>
        private SourceRange GetRangeToSelect(LanguageElement element)
        {
            if (element == null)
                return SourceRange.Empty;

            if (element is Namespace)
            {
                string nsp_name = element.Name;
                nsp_name = SourceModelUtils.ReplaceAccessOperators(nsp_name);
                int pos = nsp_name.LastIndexOf('.');

                SourcePoint end = element.NameRange.End;
                SourcePoint start = new SourcePoint(end.Line, end.Offset - (nsp_name.Length - pos) + 1);
                return new SourceRange(start, end);
            }
            else if (element is HtmlAttribute)
                return SearcherHelper.GetRangeToSelectForActiveNode(element);
            else
                return SearcherHelper.GetRangeToSelect(element, false);
        }

        private void spNamespace_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        private void spNamespace_SearchReferences(object sender, SearchEventArgs ea)
        {
            // GetRanges fills this collection, and it is handed to ea together with the ranges.
            IElementCollection references = new IElementCollection();
            var isXaml = ea.ActiveLanguage == "XAML";
            ea.AddRanges(GetRanges(ea.CodeActive, references, ea.Caret,
                ea.SelectionRange, ea.SelectionExists, isXaml));
            ea.AddReferences(references);
        }

        private void spNamespace_SearchPreviewReferences(object sender, SearchForPreviewEventArgs ea)
        {
            var isXaml = ea.ActiveLanguage == "XAML";
            // The preview passes no references collection and sets isPreview. The resulting file
            // ranges are converted to ranges in ea.TextDocument.
            FileSourceRangeCollection source = GetRanges(ea.CodeActive, null, ea.Caret,
                ea.SelectionRange, ea.SelectionExists, isXaml, true);
            ea.AddRanges(SearcherHelper.GetDocumentRanges(ea.TextDocument, source));
        }

        private void spNamespace_GetRangeToSelect(object sender, GetRangeToSelectEventArgs ea)
        {
            ea.RangeToSelect = GetRangeToSelect(ea.CodeActive);
        }
        /// <summary>
        /// Language IDs are compared exactly; any language not listed here leaves Handled false.
        /// </summary>
        private void spNamespace_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            String lang = ea.LanguageID;
            ea.Handled = (lang == "CSharp") ||
                 (lang == "Basic") ||
                 (lang == "C/C++") ||
                 (lang == "XAML");
        }
    }
}
