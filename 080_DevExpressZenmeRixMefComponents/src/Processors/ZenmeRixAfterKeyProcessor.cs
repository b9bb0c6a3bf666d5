/*
 * Raises EventNexus.OnEditorCharacterTyped for the first character of each text input, after
 * Visual Studio's keyboard processor has run, in document views of code content. The exported
 * provider creates a new processor for each view, but the processor ignores that view and reports
 * against whichever CodeRush text view is active. Because IsInterestedInHandledEvents is true, it
 * is notified even when an earlier processor marked the input handled.
 */
using System;
using System.ComponentModel.Composition;

using DevExpress.CodeRush.Core;

using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

using VS = DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents.Processors
{
    public class ZenmeRixAfterKeyProcessor : KeyProcessor
    {
        public ZenmeRixAfterKeyProcessor()
            : base()
        {
        }

        public override void TextInput(System.Windows.Input.TextCompositionEventArgs args)
        {
            base.TextInput(args);

            VS.TextView textView = ZenmeRixTextView;
            // Without an active view there is nothing to report against, and an empty composition
            // has no character to take.
            if (textView == null || args == null || String.IsNullOrEmpty(args.Text) == true)
                return;

            // Only the first character of a multi-character composition is reported.
            EventNexus.OnEditorCharacterTyped(new EditorCharacterTypedEventArgs(textView, args.Text[0]));
        }

        private VS.TextView ZenmeRixTextView
        {
            get
            {
                if (VS.CodeRush.TextViews == null)
                    return null;

                return VS.CodeRush.TextViews.Active;
            }
        }

        public override bool IsInterestedInHandledEvents
        {
            get { return true; }
        }
    }

    [Export(typeof(IKeyProcessorProvider)), Name("ZenmeRixAfterKeyProcessorProvider")]
    [Order(After = "VisualStudioKeyboardProcessor")]
    [ContentType("code")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    internal class AfterKeyProcessorProvider : IKeyProcessorProvider
    {
        public KeyProcessor GetAssociatedProcessor(IWpfTextView wpfTextView)
        {
            return new ZenmeRixAfterKeyProcessor();
        }
    }
}
