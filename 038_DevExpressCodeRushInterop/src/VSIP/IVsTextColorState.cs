/*
 * Declares a COM interface that recolorizes the lines from topLine to bottomLine and reads the
 * colorizer state at the start of a line.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("A7A64DE3-9B5C-47F0-ABAD-0AEDBD6CC057"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextColorState {
        [PreserveSig]
        int ReColorizeLines(int topLine, int bottomLine);
        [PreserveSig]
        int GetColorStateAtStartOfLine(int line, out int state);
    }
}
