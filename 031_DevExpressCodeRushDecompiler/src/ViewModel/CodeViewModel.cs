using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Decompiler.Language;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Progress;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.ViewModel;
using DevExpress.Xpf.CodeView.HyperLinks;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Decompiler.ViewModel.Navigation;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using System.Windows;
using DevExpress.CodeAnalysis.UI.CodeView.LinkProviders.References;
using DevExpress.CodeRush.Metadata;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using DevExpress.CodeAnalysis.UI.CodeView;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.CSharp.UI.FlowLayoutInformation;
using Microsoft.CodeAnalysis.Host;
using Microsoft.CodeAnalysis.Host.Mef;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Host.Mef;
using DevExpress.CodeAnalysis.CSharp.UI.Classification;
using DevExpress.CodeAnalysis.UI.CodeView.LinkProviders.Navigation;
using DevExpress.CodeAnalysis.CSharp.UI.CodeView;
using DevExpress.CodeAnalysis.UI.CodeView.LinkProviders;
using System.Composition.Hosting;
using DevExpress.CodeAnalysis.XmlDocumentation;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    // ICodeViewModel's members are declared in ICodeViewModel.cs.
    public partial interface ICodeViewModel
    {
    }

    public class CodeViewModel : ViewModelBase, ICodeViewModel
    {
        #region Construction
        /// <summary>
        /// ProgressViewModel stays null when no model is given. The PropertyChanged hook must be
        /// attached here so the first DocumentViewModel assignment is already seen.
        /// </summary>
        internal CodeViewModel(DecompilerViewModel model)
        {
            if (model != null)
                ProgressViewModel = new ProgressViewModel("Decompilation...", model.BuildViewOperation);
            PropertyChanged += CodeViewModel_PropertyChanged;
        }
        private void CodeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Hooks each newly assigned document view model, so its Content changes are re-raised
            // here, and unhooks the one it replaces.
            if (e.PropertyName == nameof(DocumentViewModel))
            {
                if (subscribedDocumentViewModel != null)
                    subscribedDocumentViewModel.PropertyChanged -= DocumentViewModel_PropertyChanged;
                subscribedDocumentViewModel = DocumentViewModel;
                if (subscribedDocumentViewModel != null)
                {
                    subscribedDocumentViewModel.PropertyChanged += DocumentViewModel_PropertyChanged;
                    // The content kept here is restored to the newly assigned document.
                    subscribedDocumentViewModel.Content = content;
                }
            }
        }
        /// <summary>
        /// The document view model currently hooked. It is kept separately because, once the
        /// property changes, the DocumentViewModel property already holds the new value, and this
        /// field is the only way to reach the old one to unhook it.
        /// </summary>
        IDocumentViewModel subscribedDocumentViewModel;
        /// <summary>
        /// Only Content is forwarded; other document property changes are ignored here.
        /// </summary>
        private void DocumentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Content):
                    RaisePropertyChanged(nameof(Content));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The last value set through Content. The Content getter returns this field, not the
        /// document's own content, and the field outlives any replacement of the document view
        /// model.
        /// </summary>
        object content;
        public bool Active { get => GetProperty(() => Active); set => SetProperty(() => Active, value); }
        PageHistoryManager historyManager = new PageHistoryManager();
        public PageHistoryManager HistoryManager => historyManager;
        public IProgressViewModel ProgressViewModel { get; private set; }
        /// <summary>
        /// A new list with a fresh AnnotationLinkProvider is built on every read.
        /// </summary>
        public IEnumerable<IHyperLinkProvider> LinkProviders => new List<IHyperLinkProvider> { new AnnotationLinkProvider(this) };
        public IDocumentViewModel DocumentViewModel { get => GetProperty(() => DocumentViewModel); set => SetProperty(() => DocumentViewModel, value); }
        public IDocument Document => DocumentViewModel?.Document;
        /// <summary>
        /// Writes the field first, then the document if one is attached. With no document, the
        /// value waits in the field until one is assigned.
        /// </summary>
        public object Content { get => content; set { content = value; if (DocumentViewModel != null) DocumentViewModel.Content = value; } }

        public ISyntaxViewOptionServices OptionServices => RaiseRequestOptionServices();
        public event EventHandler<RequestSyntaxViewOptionServicesEventArgs> RequestSyntaxOptionServices;
        /// <summary>
        /// Returns null when no handler is attached or none sets OptionsServices. With several
        /// handlers sharing one args object, the last one to set the value wins.
        /// </summary>
        ISyntaxViewOptionServices RaiseRequestOptionServices()
        {
            var ea = new RequestSyntaxViewOptionServicesEventArgs();
            RequestSyntaxOptionServices?.Invoke(this, ea);
            return ea.OptionsServices;
        }

        public event EventHandler<IHyperLink> LinkExecuted;
        public void RaiseLinkExecuted(IHyperLink link) => LinkExecuted?.Invoke(this, link);
    }
}
