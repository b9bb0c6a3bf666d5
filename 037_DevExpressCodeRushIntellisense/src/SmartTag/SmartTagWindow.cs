/*
 * Hosts a smart-tag presenter in a borderless, transparent, topmost window owned by the given
 * window. UpdatePositionStrategy positions it from the placement mode and target rectangle, and
 * key events go to the supplied key handler. Show displays the window modally with a mouse hook
 * installed for the duration, and the hook closes the window when a mouse button goes down in a
 * non-client area. OnClosing detaches the key handlers, stops the position strategy and removes
 * the hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Win32.Hooks;
using DevExpress.CodeRush.Win32.Messages;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Xpf.Core;

namespace DevExpress.CodeRush.Intellisense.SmartTag {

    internal class SmartTagWindow : Window {
        IKeyHandler keyHandler;
        UpdatePositionStrategy strategy;
        MouseHook mouseHook;

        public SmartTagWindow(Window owner, PlacementOptions placementOptions, IKeyHandler keyHandler) {
            this.keyHandler = keyHandler;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;
            Focusable = true;
            ShowActivated = true;
            Topmost = true;
            Owner = owner;
            strategy = new UpdatePositionStrategy(this, placementOptions.PlacementMode, placementOptions.TargetRect);
            KeyDown += ehKeyDown;
            KeyUp += ehKeyUp;
        }
        /// <summary>
        /// True only for left or right button presses and double-clicks in the non-client area;
        /// client-area clicks and all other mouse messages leave the window open.
        /// </summary>
        bool ShouldCloseOnMessage(MouseMessages message) {
            if(message == MouseMessages.WM_NCLBUTTONDBLCLK
                || message == MouseMessages.WM_NCLBUTTONDOWN
                || message == MouseMessages.WM_NCRBUTTONDBLCLK
                || message == MouseMessages.WM_NCRBUTTONDOWN)
                return true;
            return false;
        }
        void ehHook(WindowsHook<MouseHookEventArgs> aHook, MouseHookEventArgs ea) {
            try {
                // Messages reported while the window is hidden are ignored.
                if(!IsVisible)
                    return;
                if(ShouldCloseOnMessage((MouseMessages)ea.Message)) {
                    Close();
                }
            } catch(Exception e) {
                Log.SendException(e);
            }
        }
        void ehKeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                if(keyHandler != null)
                    keyHandler.OnKeyUp(sender, e);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        void ehKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                if(keyHandler != null)
                    keyHandler.OnKeyDown(sender, e);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Runs base.OnClosing first, then cleans up; strategy is set to null so that a second
        /// close does not stop it again.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            base.OnClosing(e);
            try {
                KeyDown -= ehKeyDown;
                KeyUp -= ehKeyUp;
                if(strategy != null) {
                    strategy.Stop();
                    strategy = null;
                }
                UnInstallMouseHook();
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// ShowDialog blocks until the window closes, so the hook is removed right after it
        /// returns. OnClosing also removes it, which is why UnInstallMouseHook returns early when
        /// no hook is installed.
        /// </summary>
        public void Show(UIElement presenter) {
            ThemeManager.SetThemeName(this, UIThemeHolder.Instance.ActiveTheme);
            Content = presenter;
            InstallMouseHook();
            ShowDialog();
            UnInstallMouseHook();
        }
        void InstallMouseHook() {
            mouseHook = new MouseHook(true);
            mouseHook.Hook += ehHook;
        }
        void UnInstallMouseHook() {
            if(mouseHook == null)
                return;
            mouseHook.Hook -= ehHook;
            mouseHook.Dispose();
            mouseHook = null;
        }
    }
}
