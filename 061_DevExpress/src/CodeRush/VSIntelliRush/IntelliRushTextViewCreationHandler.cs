/*
 * Runs when Visual Studio creates a text view and stores one IntelliRushCommandHandler in the
 * view's property bag, built from the view adapter and the WPF view. GetOrCreateSingletonProperty
 * keeps any handler already there, and the presenter provider later looks the handler up under the
 * same key.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.VisualStudio;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.VSIntelliRush {
    [Export(typeof(IVsTextViewCreatedHandler))]
    [Name("IntelliRushTextViewCreationHandler")]
    [Order(Before = "CommandTargetVsTextViewCreatedHandler")]
    class IntelliRushTextViewCreationHandler : IVsTextViewCreatedHandler {
        [Import]
        internal ICompositionServiceProvider CompositionServiceProvider { get; set; }
        public void Handle(IVsTextView textViewAdapter, IWpfTextView wpfView) {
            Func<IntelliRushCommandHandler> factory = () => new IntelliRushCommandHandler(textViewAdapter, wpfView, CompositionServiceProvider);
            wpfView.Properties.GetOrCreateSingletonProperty<IntelliRushCommandHandler>(factory);
        }
    }
}
