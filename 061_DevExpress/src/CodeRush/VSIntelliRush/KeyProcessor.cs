/*
 * Forwards key events from editable code views to the imported IKeyHandler. The provider gives
 * each view a new KeyProcessor, and all of them share the one imported handler. Each override lets
 * the base processor run first, then passes the event along, and it runs ahead of the Visual
 * Studio keyboard processor.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Controls;
using Microsoft.VisualStudio.Utilities;
using System.Windows.Input;
using DevExpress.CodeRush.Foundation.Intellisense;

namespace DevExpress.CodeRush.VSIntelliRush {
    public class KeyProcessor : Microsoft.VisualStudio.Text.Editor.KeyProcessor {
        IKeyHandler handler;
        public KeyProcessor(IKeyHandler handler) {
            this.handler = handler;
        }
        public override void KeyDown(KeyEventArgs args) {
            base.KeyDown(args);
            handler.OnKeyDown(this, args);
        }
        public override void KeyUp(KeyEventArgs args) {
            base.KeyUp(args);
            handler.OnKeyUp(this, args);
        }
        /// <summary>
        /// Returning true means the handler also receives key events that an earlier processor
        /// already marked handled.
        /// </summary>
        public override bool IsInterestedInHandledEvents { get { return true; } }
    }
    [Export(typeof(IKeyProcessorProvider))]
    [TextViewRole("EDITABLE")]
    [ContentType("code")]
    [Name("IntelliRushKeyProcessorProvider")]
    [Order(Before = "VisualStudioKeyboardProcessor")]
    public class KeyProcessorProvider : IKeyProcessorProvider {
        [Import]
        IKeyHandler KeyHandler { get; set; }
        #region IKeyProcessorProvider Members
        Microsoft.VisualStudio.Text.Editor.KeyProcessor IKeyProcessorProvider.GetAssociatedProcessor(IWpfTextView wpfTextView) {
            return new KeyProcessor(KeyHandler);
        }
        #endregion
    }
}
