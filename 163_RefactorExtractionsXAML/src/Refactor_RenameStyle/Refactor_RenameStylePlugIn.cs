/*
 * Two refactoring providers rename a CSS style and its references. One covers project files and
 * one covers all referenced files, and both work through two named CodeRush searchers.
 * CheckAvailability adds a "Universal" submenu item when that searcher is available, and a
 * "Qualified" item only if Universal was offered too. Both providers share Apply, which picks the
 * searcher by submenu item name, links the reference ranges it returns as multi-document linked
 * identifiers, selects the searcher's selection range and invalidates the document. The all-files
 * provider accepts a searcher only when its availability check also reports it as expensive.
 */
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RenameStyle
{
    public class Refactor_RenameStylePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
    {
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        public Refactor_RenameStylePlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it sets properties on the providers created
            // there, replacing the "$"-prefixed designer text.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            this.rpRenameStyleProjectFiles.Description = UI.RenameStyleProject.Description;
            this.rpRenameStyleProjectFiles.DisplayName = UI.RenameStyleProject.Name;
            this.rpRenameStyleProjectFiles.ActionHintText = UI.RenameStyleProject.Name;
            this.rpRenameStyleAllFiles.Description = UI.RenameStyleAll.Description;
            this.rpRenameStyleAllFiles.DisplayName = UI.RenameStyleAll.Name;
            this.rpRenameStyleAllFiles.ActionHintText = UI.RenameStyleAll.Name;
            DescriptionQualified = UI.RenameStyle.DescriptionQualified;
            DescriptionUniversal = UI.RenameStyle.DescriptionUniversal;
        }

        string DescriptionQualified = "$The element selectors must match exactly. When there is only a class selector, it will be renamed as well.";
        string DescriptionUniversal = "$All selectors are renamed, even if they have an element selector.";
        /// <summary>
        /// These names serve both as submenu item names matched in Apply and as suffixes of the
        /// searcher names. For example, SearcherNameQualified is "Css Style References Searcher
        /// (Qualified)", so renaming one breaks the lookup.
        /// </summary>
        const string Qualified = "Qualified";
        const string Universal = "Universal";
        const string SearcherNameQualified = "Css Style References Searcher (" + Qualified + ")";
        const string SearcherNameUniversal = "Css Style References Searcher (" + Universal + ")";

        #region Controls Declarations
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpRenameStyleProjectFiles;
        private DevExpress.Refactor.Core.RefactoringProvider rpRenameStyleAllFiles;
        #endregion

        private string _ClassName = string.Empty;
        private string _Ancestor = string.Empty;
        private ArrayList _FilesInsideProject = new ArrayList();
        private ArrayList _FilesOutsideProject = new ArrayList();

        /// <summary>
        /// Both providers register with AutoUndo off and route Apply to the same shared method;
        /// they differ only in text and availability handlers.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpRenameStyleProjectFiles = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpRenameStyleAllFiles = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleProjectFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleAllFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.rpRenameStyleProjectFiles.ActionHintText = "$";
            this.rpRenameStyleProjectFiles.AutoActivate = true;
            this.rpRenameStyleProjectFiles.AutoUndo = false;
            this.rpRenameStyleProjectFiles.Description = "$Renames the active CSS style and its references in project files.";
            this.rpRenameStyleProjectFiles.ProviderName = "Rename Style (in project files)";
            this.rpRenameStyleProjectFiles.Register = true;
            this.rpRenameStyleProjectFiles.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameStyleProjectFiles_CheckAvailability);
            this.rpRenameStyleProjectFiles.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRenameStyleProjectFiles_LanguageSupported);
            this.rpRenameStyleProjectFiles.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameStyleProjectFiles_Apply);

            this.rpRenameStyleAllFiles.ActionHintText = "$";
            this.rpRenameStyleAllFiles.AutoActivate = true;
            this.rpRenameStyleAllFiles.AutoUndo = false;
            this.rpRenameStyleAllFiles.Description = "$Renames the active CSS style and its references in all referenced files.";
            this.rpRenameStyleAllFiles.ProviderName = "Rename Style (in all referenced files)";
            this.rpRenameStyleAllFiles.Register = true;
            this.rpRenameStyleAllFiles.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameStyleAllFiles_CheckAvailability);
            this.rpRenameStyleAllFiles.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRenameStyleAllFiles_LanguageSupported);
            this.rpRenameStyleAllFiles.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameStyleAllFiles_Apply);

            ((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleProjectFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameStyleAllFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Nothing is linked if the searcher or view is null or no reference ranges are found.
        /// Otherwise all ranges go into one new container, so editing one edits all.
        /// </summary>
        private void Apply(SearcherProvider searcher, TextView view) {
            if(searcher == null)
                return;
            if(view == null)
                return;
            FileSourceRangeCollection ranges = searcher.SearchReferenceRanges();

            if(ranges == null || ranges.Count == 0)
                return;
            CodeRush.LinkedIdentifiers.NewMultiDocumentContainer().AddRange(ranges);
            view.Select(searcher.GetSelectionRange());
        }
        /// <summary>
        /// A missing submenu item ends the method early. An unrecognised name leaves the searcher
        /// null, so nothing is linked, but the document is still invalidated.
        /// </summary>
        private void Apply(ApplyRefactoringEventArgs ea) {
            SubMenuItem subMenuItem = ea.SelectedSubMenuItem;
            if(subMenuItem == null)
                return;
            SearcherProvider searcher = null;
            if(subMenuItem.Name == Qualified){
                searcher = GetQualifiedSearcher();
            }
            else if(subMenuItem.Name == Universal){
                searcher = GetUniversalSearcher();
            }
            Apply(searcher, ea.TextView);
            CodeRush.LinkedIdentifiers.Invalidate(ea.TextDocument);
        }

        private SearcherProvider GetQualifiedSearcher() {
            return CodeRush.Searchers.Get(SearcherNameQualified);
        }
        private SearcherProvider GetUniversalSearcher() {
            return CodeRush.Searchers.Get(SearcherNameUniversal);
        }
        /// <summary>
        /// Universal gates the whole provider; Qualified is only added as a second choice.
        /// </summary>
        private void rpRenameStyleProjectFiles_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            SearcherProvider searcherQualified = GetQualifiedSearcher();
            SearcherProvider searcherUniversal = GetUniversalSearcher();
            if(searcherUniversal != null && searcherUniversal.Available()){
                ea.Available = true;
                ea.AddSubMenuItem(Universal);
                if(searcherQualified != null && searcherQualified.Available()){
                    ea.AddSubMenuItem(Qualified);
                }
            }
        }
        private void rpRenameStyleProjectFiles_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            Apply(ea);
        }
        private void rpRenameStyleProjectFiles_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            // Restricted to the HTML-family and CSS language IDs; the all-files provider uses the
            // same list.
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTMLX" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }

        private void rpRenameStyleAllFiles_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            SearcherProvider searcherQualified = GetQualifiedSearcher();
            SearcherProvider searcherUniversal = GetUniversalSearcher();
            bool expensive;
            // The same expensive flag is reused for both searchers; each searcher is offered here
            // only when it is available and reports true.
            if(searcherUniversal != null && searcherUniversal.Available(out expensive) && expensive){
                ea.Available = true;
                ea.AddSubMenuItem(Universal);
                if(searcherQualified != null && searcherQualified.Available(out expensive) && expensive){
                    ea.AddSubMenuItem(Qualified);
                }
            }
        }
        private void rpRenameStyleAllFiles_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            Apply(ea);
        }
        private void rpRenameStyleAllFiles_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTMLX" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }
    }
}
