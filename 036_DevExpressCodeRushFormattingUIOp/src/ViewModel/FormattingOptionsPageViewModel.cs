/*
 * Backs the formatting options page by turning each entry of a FormattingOptions set into a child
 * view model, tracking the selected one and rendering before and after previews for it. The
 * constructor builds the right-margin editor, loads the children and then selects the first child.
 * Each preview read parses the selected option's sample code into a fresh solution. The after
 * preview formats that solution with only the selected option and the current right margin.
 * CollectFormattingOptionsFromViewModels reads every child's current option back out.
 */
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public class FormattingOptionsPageViewModel : ViewModelBase {
        /// <summary>
        /// Overwritten on every preview read by PreparePreviewSolution; both previews read it
        /// immediately after that call.
        /// </summary>
        private Microsoft.CodeAnalysis.Solution previewSolution;
        public ObservableCollection<FormattingOptionProviderOptionViewModel> Children { get; } = new ObservableCollection<FormattingOptionProviderOptionViewModel>();
        
        readonly Action<object> updateAction;
        readonly FormattingOptions options;
        readonly IFormattingService service;
        public FormattingOptionsPageViewModel(IFormattingService service, FormattingOptions options, string language, Action<object> updateAction) {
            this.options = options;
            this.service = service;
            this.updateAction = updateAction;
            Language = language;

            RightMargin = new IntegerValueFormattingOptionViewModel("Right Margin Column Size", options.RightMargin, updateAction);

            // Children must exist before Selected is set, otherwise FirstOrDefault yields null and
            // both previews return null.
            LoadChildren();

            Selected = Children.FirstOrDefault();
        }

        private void LoadChildren() {
            // A missing or empty option list leaves Children empty, so Selected becomes null.
            if (options == null || options.Options == null || !options.Options.Any())
                return;

            foreach(var o in options.Options) {
                Children.Add(FormattingOptionProviderOptionViewModel.CreateFromOption(o.Info, o.Option, updateAction));
            }
        }

        private bool PreparePreviewSolution() {
            if (Selected == null) {
                return false;
            }
            // Sample code is looked up by option id, and an option with no sample gets no preview.
            var p = FormattingOptionsRepository.GetPreviewCode(Selected.OptionId);
            if (string.IsNullOrEmpty(p)) {
                return false;
            }
            var document = CodeAnalysis.Tests.TestSolutionHelper.GetSolutionWithDocument(Language, p)
                                                                .GetAllDocuments().FirstOrDefault();
            if (document == null) {
                return false;
            }
            // The document is rebuilt from its own parsed root, and the solution that owns that
            // copy is kept.
            var root = document.GetSyntaxRootSync();
            document = document.WithSyntaxRoot(root);
            previewSolution = document.Project.Solution;
            return previewSolution != null;
        }

        public IEnumerable<FormattingOptionWithInfo> CollectFormattingOptionsFromViewModels() {
            // This is a deferred query, so each enumeration calls GetOption again and reflects
            // edits made after this method returned.
            return Children.Select(vm => vm.GetOption());
        }

        public IntegerValueFormattingOptionViewModel RightMargin {
            get {
                return GetProperty(() => RightMargin);
            }
            set {
                SetProperty(() => RightMargin, value);
            }
        }

        public FormattingOptionProviderOptionViewModel Selected {
            get { return GetProperty(() => Selected); }
            set { SetProperty(() => Selected, value); }
        }
        
        public ISyntaxViewOptionServices SyntaxOptionServices {
            get { return GetProperty(() => SyntaxOptionServices); }
            set { SetProperty(() => SyntaxOptionServices, value); }
        }
        public string Language { get; }
        public ISyntaxData PreviewBeforeContent {
            get {
                try {
                    // Re-parses the sample on every read, so the before view is always the
                    // unformatted text of the current selection.
                    if (!PreparePreviewSolution()) {
                        return null;
                    }
                    var doc = previewSolution.GetAllDocuments().FirstOrDefault();
                    if (doc == null) {
                        return null;
                    }
                    return new SyntaxContent(
                        doc.GetSemanticModelSync(),
                        doc.GetSyntaxTreeSync(), 
                        doc.Project.Solution.Workspace
                    );
                }
                catch(Exception ex) {
                    // Any failure while building the preview is logged and shown as no content
                    // instead of propagating to the view.
                    Platform.Diagnostics.Log.SendException(ex);
                    return null;
                }
            }
        }
        public ISyntaxData PreviewAfterContent {
            get {
                try {
                    if (!PreparePreviewSolution()) {
                        return null;
                    }
                    var doc = previewSolution.GetAllDocuments().FirstOrDefault();
                    if (doc == null) {
                        return null;
                    }
                    var formatted = doc;
                    // A disabled option leaves the sample unformatted, so both previews then show
                    // the same text.
                    if (Selected.Enabled) {
                        // Only the selected option is passed, together with the page's right
                        // margin and no spacing options, so the preview isolates that one option's
                        // effect.
                        formatted = service.FormatDocumentWithOptions(doc, new FormattingOptions(RightMargin.Value, new FormattingOptionWithInfo[] { Selected.GetOption() }, new List<SpacesOptionWithInfo>()));
                    }
                    return new SyntaxContent(
                        formatted.GetSemanticModelSync(),
                        formatted.GetSyntaxTreeSync(),
                        formatted.Project.Solution.Workspace
                    );
                }
                catch (Exception ex) {
                    Platform.Diagnostics.Log.SendException(ex);
                    return null;
                }
            }
        }
    }
}
