/*
 * Static helpers that read and write the OLECMDTEXT structure behind an unmanaged pointer, the
 * kind passed to IOleCommandTarget.QueryStatus. Each call marshals the fixed header to get flags
 * and counts. It then reaches the inline rgwz character array by adding that field's offset to the
 * raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.VisualStudio {
    public class OleCmdTextUtils {
        public static OLECMDTEXTF GetFlags(IntPtr pCmdText) {
            OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
            return (OLECMDTEXTF)cmdText.cmdtextf;
        }

        public static string GetText(IntPtr pCmdText) {
            OLECMDTEXT ct = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
            IntPtr pText = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");

            // cwActual includes the terminating null, so the copy takes cwActual - 1 characters;
            // for example, cwActual 6 yields five characters.
            if (ct.cwActual == 0) {
                return String.Empty;
            }
            char[] chars = new char[ct.cwActual - 1];
            Marshal.Copy(new IntPtr(pCmdText.ToInt64() + pText.ToInt64()), chars, 0, chars.Length);
            StringBuilder sb = new StringBuilder(chars.Length);
            sb.Append(chars);
            return sb.ToString();
        }

        public static void SetText(IntPtr pCmdText, string text) {
            if (text == null)
                throw new ArgumentNullException("text");
            OLECMDTEXT ct = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
            char[] chars = text.ToCharArray();
            IntPtr pText = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");
            IntPtr pCwActual = Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual");

            // One slot of cwBuf is kept for the terminator. With cwBuf 4 and text "hello", three
            // characters are written, a null char follows at byte offset 6 (length times two
            // bytes), and cwActual becomes 4.
            int length = Math.Min((int)ct.cwBuf - 1, chars.Length);
            Marshal.Copy(chars, 0, new IntPtr(pCmdText.ToInt64() + pText.ToInt64()), length);
            Marshal.WriteInt16(new IntPtr(pCmdText.ToInt64() + pText.ToInt64() + length * 2), (short)0);
            Marshal.WriteInt32(new IntPtr(pCmdText.ToInt64() + pCwActual.ToInt64()), length + 1);
        }
    }
}
