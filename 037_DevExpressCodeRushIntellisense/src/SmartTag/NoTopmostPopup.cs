using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    /// <summary>
    /// A popup that stays in its owner's place in the z-order: once open, its window is taken out of the topmost
    /// band, so windows dragged over the IDE cover it.
    /// </summary>
    class NoTopmostPopup : Popup {
        public NoTopmostPopup() {
            AllowsTransparency = true;
        }
        protected override void OnOpened(EventArgs e) {
            base.OnOpened(e);
            HwndSource source = Child == null ? null : PresentationSource.FromVisual(Child) as HwndSource;
            if (source == null)
                return;
            NativeMethods.SetWindowPos(new PopupWindow(source.Handle), Constants.HWND_NOTOPMOST, 0, 0, 0, 0,
                WindowPosFlags.SWP_NOMOVE | WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOACTIVATE);
        }
        class PopupWindow : System.Windows.Forms.IWin32Window {
            public PopupWindow(IntPtr handle) {
                Handle = handle;
            }
            public IntPtr Handle { get; }
        }
    }
}
