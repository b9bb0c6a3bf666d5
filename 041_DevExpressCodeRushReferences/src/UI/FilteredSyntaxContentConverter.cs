/*
 * A WPF value converter that turns a location view model into filtered syntax content for a code
 * view. Convert casts the bound value, and BuildCodeViewNodeText gets its line document, returns
 * content already cached there, or else builds document-based or XAML tree-based content, adds a
 * highlight span group and the symbol's filter matches, and caches the result on the document.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Platform.Extensions;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Highlighting;

namespace DevExpress.CodeRush.References.UI
{
    public class FilteredSyntaxContentConverter : IValueConverter
    {
        SpanGroup[] GetPreviewSpanGroups(IPreviewDocument previewDocument)
        {
            if (previewDocument == null)
                return null;
            if (!previewDocument.PreviewSpan.HasValue)
                return null;

            var spans = previewDocument.PreviewSpan.Value.Enumerate();

            // The single group covers every span enumerated from the preview span and highlights
            // through foreground colour.
            var group = new SpanGroup("ActiveReferenceSpan", spans) { UseForeground = true };

            return new[] { group };
        }

        FilteredSyntaxContent BuildCodeViewNodeText(ILocationViewModel viewModel)
        {
            if (viewModel == null)
                return null;

            var previewDocument = viewModel.GetLineDocument();
            // Returns null when neither a document nor a tree exists, since neither content type
            // can be built.
            if (previewDocument == null || (previewDocument.Document == null && previewDocument.Tree == null))
                return null;

            // Cached content comes back unchanged, so its matches and span groups are not rebuilt.
            var filtered = previewDocument.SyntaxData as FilteredSyntaxContent;
            if (filtered != null)
                return filtered;

            var filteredSymbol = viewModel as IFilteredSymbol;
            FilteredSyntaxContent syntaxData = null;

            // When both are present, Document wins over Tree.
            if (previewDocument.Document != null)
                syntaxData = new FilteredSyntaxContent(previewDocument.Document, previewDocument.Span);
            else
                syntaxData = new XamlFilteredSyntaxContent(previewDocument.Tree, previewDocument.Span);
            syntaxData.SpanGroups = GetPreviewSpanGroups(previewDocument);
            // View models that are not IFilteredSymbol get empty matches.
            syntaxData.Matches = filteredSymbol != null ? filteredSymbol.Matches: Matches.Empty;

            // Storing the content here makes later conversions for this document take the early
            // cached return.
            previewDocument.SyntaxData = syntaxData;
            return syntaxData;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewModel = value as ILocationViewModel;
            if (viewModel == null)
                return null;

            return BuildCodeViewNodeText(viewModel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; edits are never written back.
            return null;
        }
    }
}
