/*
 * Contract the reference actions and views use to reach the current solution and the references
 * window. It also covers options, fonts, colors and formatting services, and it runs reference
 * searches whose results go to a callback.
 */
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.References {
    public interface IDocumentManager {
        void SearchReferences(CancellationToken token, System.Action<FindReferencesResult> callback);
        Document GenerateDocument(ISymbol symbol, bool withBody, out TextSpan span);
        void NavigateToLocation(ILocationViewModel location, bool activateWindow);
        Solution ActiveSolution { get; }
        IOptionsStorageService OptionsStorage { get; }
        IReferencesToolWindow ReferencesWindowInstance { get; }
        IFontAndColorServices FontAndColorServices { get; }
        IFormattingOptionsService FormattingOptionsService { get; }
    }
}
