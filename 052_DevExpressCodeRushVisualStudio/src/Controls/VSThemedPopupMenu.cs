/*
 * Popup menu that closes itself as soon as the user turns the editor mouse wheel or presses any
 * key. The handlers are attached in OnOpened and detached in OnClosed, so the menu listens to the
 * shared event source only while it is shown.
 */
using System;
using DevExpress.CodeRush.Wpf.Controls;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualStudio.Controls {
    public class VSThemedPopupMenu : ThemedPopupMenu {
        IVSEvents vsEvents;
        public VSThemedPopupMenu(IVSEvents vsEvents) : base() {
            this.vsEvents = vsEvents;
        }
        void ehVSEditorMouseWheel(EditorMouseEventArgs ea) {
            ClosePopup();
        }

        protected override void OnClosed(EventArgs e) {
            vsEvents.VSEditorMouseWheel -= ehVSEditorMouseWheel;
            vsEvents.KeyDown -= ehVSEventsKeyDown;
            base.OnClosed(e);
        }

        /// <summary>
        /// Escape is eaten so that it only dismisses the menu; any other key closes the menu
        /// without being eaten.
        /// </summary>
        void ehVSEventsKeyDown(object sender, KeyDownEventArgs ea) {
            if (ea.IsEscape)
                ea.EatKey();
            ClosePopup();
        }

        protected override void OnOpened(EventArgs e) {
            vsEvents.VSEditorMouseWheel += ehVSEditorMouseWheel;
            vsEvents.KeyDown += ehVSEventsKeyDown;
            base.OnOpened(e);
        }
    }
}
