/*
 * Supplies a package-defined text marker type whose default foreground and background are both
 * color index 26, with no behavior or font flags, priority 10000 and visual style 16. Glyph
 * drawing and the default line style return E_NOTIMPL. No member keeps state, so every call
 * returns the same values.
 */
namespace DevExpress.Refactor.Shell
{
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System;

    public class ToolTipHidingMarkerType : IVsPackageDefinedTextMarkerType
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const COLORINDEX TransparentColorIndex = (COLORINDEX)26;

        #region IVsPackageDefinedTextMarkerType Members

        int IVsPackageDefinedTextMarkerType.DrawGlyphWithColors(IntPtr hdc, RECT[] pRect, int iMarkerType, IVsTextMarkerColorSet pMarkerColors, uint dwGlyphDrawFlags, int iLineHeight)
        {
            return E_NOTIMPL;
        }

        int IVsPackageDefinedTextMarkerType.GetBehaviorFlags(out uint pdwFlags)
        {
            pdwFlags = (uint)0;
            return 0;
        }

        /// <summary>
        /// Writes index 0 without checking the arrays, so the caller must pass at least one slot in
        /// each.
        /// </summary>
        int IVsPackageDefinedTextMarkerType.GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground)
        {
            piForeground[0] = TransparentColorIndex;
            piBackground[0] = TransparentColorIndex;
            return 0;
        }

        int IVsPackageDefinedTextMarkerType.GetDefaultFontFlags(out uint pdwFontFlags)
        {
            pdwFontFlags = (uint)0;
            return 0;
        }

        int IVsPackageDefinedTextMarkerType.GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Fixed at 10000, where DeadCodeMarkerType reports 100.
        /// </summary>
        int IVsPackageDefinedTextMarkerType.GetPriorityIndex(out int piPriorityIndex)
        {
            piPriorityIndex = 10000;
            return 0;
        }

        int IVsPackageDefinedTextMarkerType.GetVisualStyle(out uint pdwVisualFlags)
        {
            pdwVisualFlags = 16U;
            return 0;
        }

        #endregion
    }
}
