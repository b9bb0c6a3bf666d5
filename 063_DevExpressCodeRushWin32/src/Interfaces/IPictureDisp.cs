/*
 * Binds the OLE picture interface through IDispatch, exposing a picture's GDI handle, palette,
 * type and size, and drawing it onto a device context.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Win32.Interfaces
{
    [ComImport]
    [Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPictureDisp
    {
        nint Handle { get; }
        nint HPal { get; }
        short PictureType { get; }
        int Width { get; }
        int Height { get; }
        /// <summary>
        /// Draws the source rectangle (xSrc, ySrc, cxSrc, cySrc) into the destination rectangle (x,
        /// y, cx, cy) on hdc.
        /// </summary>
        void Render(nint hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc);
    }
}
