/*
 * Clickable smart-tag glyph that opens the active session's presenter in a popup placed below
 * itself. On first load it starts handling mouse clicks and, if ShowPopupAfterLoad is set, opens
 * the popup at once. ShowPopup follows whichever session the manager reports as active and
 * subscribes to that session's Dismissed event so the popup closes when the session ends. It
 * builds the popup asynchronously on the dispatcher.
 */
using System;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    public partial class TagGlyph : UserControl, IMouseSensitive {
        Popup popup;
        ISmartTagSession session;

        public TagGlyph() {
            this.InitializeComponent();
            Loaded += ehLoaded;
        }
        void ehDismissed(object sender, EventArgs e) {
            try {
                if(popup != null && popup.IsOpen) {
                    popup.IsOpen = false;
                    popup.Child = null;
                    popup = null;
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        void ehLoaded(object sender, RoutedEventArgs e) {
            // Unsubscribing after the first Loaded keeps a later Loaded from attaching MouseDown a
            // second time.
            Loaded -= ehLoaded;
            MouseDown += ehMouseDown;
            if(ShowPopupAfterLoad)
                ShowPopup();
        }
        internal void ShowPopup() {
            if(SmartTagSessionManager == null || SmartTagSessionManager.ActiveSession == null || SmartTagSessionManager.ActiveSession.Presenter == null)
                return;
            // Moves the Dismissed subscription from the previous session to the new one, so an old
            // session's dismissal cannot close a popup shown for a later session.
            if(SmartTagSessionManager.ActiveSession != session) {
                UnHookSession();
                session = SmartTagSessionManager.ActiveSession;
                HookSession();
            }
            Action showPopup = () => {
                try {
                    UIElement presenterElement = session.Presenter.GetSurfaceElement(this);
                    if(presenterElement == null)
                        return;
                    popup = GetTargetPopup();
                    popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    popup.PlacementTarget = this;
                    popup.Child = presenterElement;
                    popup.IsOpen = true;
                } catch(Exception ex) {
                    Log.SendException(ex);
                }
            };
            // Queued with BeginInvoke, so the popup opens after the current handler returns; a
            // null surface element from the presenter leaves the popup closed.
            Dispatcher.BeginInvoke(showPopup);
        }
        void ehMouseDown(object sender, MouseButtonEventArgs e) {
            // Marks the click as handled so it stops routing here, and records it in
            // MouseDownWasProcessed, which belongs to IMouseSensitive.
            e.Handled = true;
            MouseDownWasProcessed = true;
            ShowPopup();
        }
        /// <summary>
        /// Reuses the existing popup and creates a NoTopmostPopup only when none exists.
        /// </summary>
        Popup GetTargetPopup() {
            if(popup == null)
                popup = new NoTopmostPopup();
            return popup;
        }
        void HookSession() {
            if(session == null)
                return;
            session.Dismissed += ehDismissed;
        }
        void UnHookSession() {
            if(session == null)
                return;
            session.Dismissed -= ehDismissed;
        }
        public void HidePopup() {
            if(popup != null) {
                popup.Child = null;
                popup.IsOpen = false;
                popup = null;
            }
        }
        public bool MouseDownWasProcessed { get; set; }
        public ISmartTagSessionManager SmartTagSessionManager { get; set; }
        public UIElement PopupChild => popup.Child;
        public bool ShowPopupAfterLoad { get; set; }
    }
}
