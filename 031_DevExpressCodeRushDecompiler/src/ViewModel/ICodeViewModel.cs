/*
 * View model for the code pane, covering page history, progress, hyperlink providers, the document
 * and its view model, and syntax view option services. Link execution goes through
 * RaiseLinkExecuted, which pairs with the LinkExecuted event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Wpf.Progress;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.HyperLinks;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public partial interface ICodeViewModel : INotifyPropertyChanged {
        bool Active { get; set; }
        PageHistoryManager HistoryManager { get; }
        IProgressViewModel ProgressViewModel { get; }
        IEnumerable<IHyperLinkProvider> LinkProviders { get; }
        IDocumentViewModel DocumentViewModel { get; set; }
        CodeAnalysis.UI.CodeView.ISyntaxViewOptionServices OptionServices { get; }
        IDocument Document { get; }
        event EventHandler<RequestSyntaxViewOptionServicesEventArgs> RequestSyntaxOptionServices;
        event EventHandler<IHyperLink> LinkExecuted;
        void RaiseLinkExecuted(IHyperLink link);
        object Content { get; set; }
    }
}
