/*
 * Copies a window's pixels into a managed Bitmap by drawing from the window's device context into
 * a compatible memory bitmap, then converting it with Image.FromHbitmap. Nested try/finally blocks
 * release each GDI handle in reverse order of acquisition.
 */
using DevExpress.CodeRush.Win32;
using System;
using System.Drawing;
namespace DevExpress.CodeRush.UserControls {
    public class WinTools {
        public static Bitmap GetImage(HWND window) {
            Rectangle sourceRect = (Rectangle)window.WindowRect;
            // Zeroing the origin keeps the rectangle's size but copies from the window context's
            // own top-left.
            sourceRect.Location = new Point(0, 0);
            return WinTools.GetImage(window, sourceRect);
        }
        public static Bitmap GetImage(HWND window, Rectangle sourceRect) {
            HDC windowDC = window.GetWindowDC();
            try {
                HDC newDC = windowDC.CreateCompatible();
                try {
                    IntPtr newBitmap = windowDC.CreateCompatibleBitmap(sourceRect);
                    try {
                        // On failure null is returned, and the outer finally blocks still release
                        // both contexts.
                        if (newBitmap == IntPtr.Zero)
                            return null;
                        IntPtr oldBmp = newDC.SelectObject(newBitmap);
                        try {
                            Rectangle destRect = sourceRect;
                            // The destination starts at (0,0), so the pixel at sourceRect.Location
                            // becomes the bitmap's top-left.
                            destRect.Location = new Point(0, 0);
                            newDC.BitBlt(destRect, windowDC, sourceRect.Location);
                        } finally {
                            // The original bitmap goes back into the memory context before
                            // newBitmap is converted and deleted.
                            newDC.SelectObject(oldBmp);
                        }
                        // FromHbitmap makes its own copy, so deleting newBitmap afterwards leaves
                        // the returned Bitmap usable.
                        return System.Drawing.Image.FromHbitmap(newBitmap);
                    } finally {
                        NativeMethods.DeleteObject(newBitmap);
                    }
                } finally {
                    NativeMethods.DeleteDC(newDC);
                }
            } finally {
                NativeMethods.ReleaseDC(window, windowDC);
                GC.Collect();
            }
        }
    }
}
