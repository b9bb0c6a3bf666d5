/*
 * Exposes clipboard listener registration and reading and writing clipboard text through
 * INativeMethodsService, with each member passing its argument straight to the matching
 * NativeMethods call and returning that call's result.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32 {
    public class NativeMethodsService : INativeMethodsService {
        public bool AddClipboardFormatListener(IWin32Window window) {
            return NativeMethods.AddClipboardFormatListener(window);
        }

        public bool RemoveClipboardFormatListener(IWin32Window window) {
            return NativeMethods.RemoveClipboardFormatListener(window);
        }

        public string GetClipboardText() {
            return NativeMethods.GetClipboardText();
        }

        public bool SetClipboardText(string text) {
            return NativeMethods.SetClipboardText(text);
        }
    }
}
