using System;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Interop.OLE;
using Xunit;

public class OleCmdTextTests
{
    // QueryStatus hands the command's text buffer in as a pointer: flags, the characters written,
    // the buffer size, then the characters.
    [Fact]
    public void TheCommandTextIsCutToTheBufferAndEndsWithANull()
    {
        const int size = 5;
        IntPtr buffer = Marshal.AllocCoTaskMem(12 + size * 2);
        try
        {
            Marshal.WriteInt32(buffer, 0, (int)OLECMDTEXTF.OLECMDTEXTF_NAME);
            Marshal.WriteInt32(buffer, 4, 0);
            Marshal.WriteInt32(buffer, 8, size);
            Assert.Equal(OLECMDTEXTF.OLECMDTEXTF_NAME, OLECMDTEXT.GetFlags(buffer));
            Assert.Equal("", OLECMDTEXT.GetText(buffer));

            OLECMDTEXT.SetText(buffer, "Refactor!");
            Assert.Equal(size, Marshal.ReadInt32(buffer, 4));
            Assert.Equal(0, Marshal.ReadInt16(buffer, 12 + (size - 1) * 2));
            Assert.Equal("Refa", OLECMDTEXT.GetText(buffer));
        }
        finally
        {
            Marshal.FreeCoTaskMem(buffer);
        }
    }
}
