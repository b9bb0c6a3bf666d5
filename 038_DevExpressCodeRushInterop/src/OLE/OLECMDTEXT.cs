namespace DevExpress.CodeRush.Interop.OLE
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The text buffer that QueryStatus gets with its commands: which text the IDE asks for
    /// (cmdtextf), the buffer size in characters including the terminating null (cwBuf), the
    /// characters written (cwActual) and the characters themselves, which start at rgwz and run
    /// past the end of the declared structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OLECMDTEXT
    {
        public uint cmdtextf;
        public uint cwActual;
        public uint cwBuf;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public char[] rgwz;

        static IntPtr TextAddress(IntPtr pCmdText)
        {
            return new IntPtr(pCmdText.ToInt64() + Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz").ToInt64());
        }

        public static OLECMDTEXTF GetFlags(IntPtr pCmdText)
        {
            return (OLECMDTEXTF)((OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT))).cmdtextf;
        }

        /// <summary>
        /// The text in the buffer: its first cwActual characters, up to a null; empty when none.
        /// </summary>
        public static string GetText(IntPtr pCmdText)
        {
            OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
            int length = (int)Math.Min(cmdText.cwActual, cmdText.cwBuf);
            if (length <= 0)
                return string.Empty;
            string text = Marshal.PtrToStringUni(TextAddress(pCmdText), length);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// Writes the text into the buffer, cut to cwBuf - 1 characters so the terminating null
        /// fits, and sets cwActual to the characters written including the null.
        /// </summary>
        public static void SetText(IntPtr pCmdText, string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            OLECMDTEXT cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
            if (cmdText.cwBuf == 0)
                return;
            int length = Math.Min((int)cmdText.cwBuf - 1, text.Length);
            IntPtr address = TextAddress(pCmdText);
            Marshal.Copy(text.ToCharArray(), 0, address, length);
            Marshal.WriteInt16(new IntPtr(address.ToInt64() + length * 2), 0);
            Marshal.WriteInt32(new IntPtr(pCmdText.ToInt64() + Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual").ToInt64()), length + 1);
        }
    }
}
