/*
 * Lets subscribers veto typed characters before Visual Studio's keyboard processor runs, and
 * forwards key down and key up events to EventService. PreviewTextInput raises
 * OnEditorCharacterTyping for the first character of the input against the active CodeRush text
 * view. If a handler sets Cancel, the input is marked handled and OnEditorCharacterCancelled
 * follows. The exported provider is ordered before the standard processor and creates one
 * processor for each editable code view.
 */
using DevExpress.CodeRush.Core;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;
using VS = DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents.Processors
{
    public class ZenmeRixKeyProcessor : KeyProcessor
    {
        public ZenmeRixKeyProcessor()
            : base()
        {
        }

        public override void PreviewTextInput(System.Windows.Input.TextCompositionEventArgs args)
        {
            base.PreviewTextInput(args);

            VS.TextView textView = ZenmeRixTextView;
            if (textView == null || args == null || String.IsNullOrEmpty(args.Text) == true)
                return;

            EditorCharacterTypingEventArgs ea = new EditorCharacterTypingEventArgs(textView, args.Text[0]);
            EventNexus.OnEditorCharacterTyping(ea);
            // Cancel is read only after every handler of OnEditorCharacterTyping has run, so any
            // single handler can veto the character.
            if (ea.Cancel)
            {
                // Processors that do not ask for handled events skip this input from here on, so
                // the character is not inserted by the normal path.
                args.Handled = true;
                EventNexus.OnEditorCharacterCancelled(new EditorCharacterCancelledEventArgs(textView));
            }
        }

        public override void KeyDown(System.Windows.Input.KeyEventArgs args)
        {
            base.KeyDown(args);

            // Key events are forwarded after base processing and without any check on the active
            // view, unlike text input.
            EventService.OnKeyDown(this, args);
        }

        public override void KeyUp(System.Windows.Input.KeyEventArgs args)
        {
            base.KeyUp(args);

            EventService.OnKeyUp(this, args);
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

    [Export(typeof(IKeyProcessorProvider)), Name("ZenmeRixKeyProcessorProvider")]
    [Order(Before = "VisualStudioKeyboardProcessor")]
    [ContentType("code")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal class KeyProcessorProvider : IKeyProcessorProvider
    {
        public KeyProcessor GetAssociatedProcessor(IWpfTextView wpfTextView)
        {
            return new ZenmeRixKeyProcessor();
        }
    }
}
