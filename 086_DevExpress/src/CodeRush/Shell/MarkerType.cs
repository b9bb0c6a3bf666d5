/*
 * Base class for editor text marker types handed to Visual Studio through three COM interfaces.
 * Every interface method except GetColorData forwards to a protected virtual hook and returns
 * S_OK. A subclass must therefore supply GetVisualStyle and override only the defaults it wants to
 * change. Out-arrays are filled at index 0 only when the caller passes a non-empty array.
 * GetColorData pairs each standard color hook with a high-contrast one and prefers the
 * high-contrast color when it is not empty.
 */
using DevExpress.CodeRush.Diagnostics;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Drawing;

namespace DevExpress.CodeRush.Shell {
	public abstract class MarkerType : IVsPackageDefinedTextMarkerType, IVsMergeableUIItem, IVsHiColorItem {
		// IVsPackageDefinedTextMarkerType members

		private static bool IsNullOrEmpty(Array array) {
			// Lets GetDefaultColors and GetDefaultLineStyle skip any out-array that has no slot to
			// write into, instead of throwing on index 0.
			return (array == null) || (array.Length == 0);
		}

		/// <summary>
		/// This is the only hook without a default, so every concrete marker type must return its
		/// visual style flags, which GetVisualStyle(out uint) passes on unchanged.
		/// </summary>
		protected abstract uint GetVisualStyle();
		/// <summary>
		/// Does nothing by default, and the interface method still reports S_OK, so a marker type
		/// that draws no custom glyph needs no override.
		/// </summary>
		protected virtual void DrawGlyphWithColors(IntPtr hdc, RECT[] pRect,
			int iMarkerType, IVsTextMarkerColorSet pMarkerColors,
			uint dwGlyphDrawFlags, int iLineHeight) {
		}
		protected virtual uint GetBehaviorFlags() {
			return 0;
		}
		protected virtual int GetPriorityIndex() {
			return 10000;
		}
		protected virtual COLORINDEX GetForegroundColor() {
			return COLORINDEX.CI_USERTEXT_FG;
		}
		protected virtual COLORINDEX GetBackgroundColor() {
			return COLORINDEX.CI_USERTEXT_BK;
		}
		protected virtual uint GetFontFlags() {
			return 0;
		}
		protected virtual COLORINDEX GetLineColor() {
			return COLORINDEX.CI_USERTEXT_FG;
		}
		protected virtual LINESTYLE GetLineStyle() {
			return LINESTYLE.LI_NONE;
		}

		int IVsPackageDefinedTextMarkerType.DrawGlyphWithColors(IntPtr hdc, RECT[] pRect,
			int iMarkerType, IVsTextMarkerColorSet pMarkerColors,
			uint dwGlyphDrawFlags, int iLineHeight) {
			DrawGlyphWithColors(hdc, pRect, iMarkerType, pMarkerColors, dwGlyphDrawFlags, iLineHeight);
			return VSConstants.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetBehaviorFlags(out uint pdwFlags) {
			pdwFlags = GetBehaviorFlags();
			return VSConstants.S_OK;
		}
		/// <summary>
		/// The two arrays are checked separately, so a caller that passes only a background array
		/// still gets the background color.
		/// </summary>
		int IVsPackageDefinedTextMarkerType.GetDefaultColors(COLORINDEX[] piForeground, COLORINDEX[] piBackground) {
			if (!IsNullOrEmpty(piForeground))
				piForeground[0] = GetForegroundColor();
			if (!IsNullOrEmpty(piBackground))
				piBackground[0] = GetBackgroundColor();
			return VSConstants.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetDefaultFontFlags(out uint pdwFontFlags) {
			pdwFontFlags = GetFontFlags();
			return VSConstants.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetDefaultLineStyle(COLORINDEX[] piLineColor, LINESTYLE[] piLineIndex) {
			if (!IsNullOrEmpty(piLineColor))
				piLineColor[0] = GetLineColor();
			if (!IsNullOrEmpty(piLineIndex))
				piLineIndex[0] = GetLineStyle();
			return VSConstants.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetPriorityIndex(out int piPriorityIndex) {
			piPriorityIndex = GetPriorityIndex();
			return VSConstants.S_OK;
		}
		int IVsPackageDefinedTextMarkerType.GetVisualStyle(out uint pdwVisualFlags) {
			pdwVisualFlags = GetVisualStyle();
			return VSConstants.S_OK;
		}

		// IVsMergeableUIItem members

		protected virtual string GetCanonoicalName() {
			return string.Empty;
		}
		protected virtual string GetDescription() {
			return string.Empty;
		}
		protected virtual string GetDisplayName() {
			return string.Empty;
		}
		protected virtual int GetMergingPriority() {
			return 8192;
		}

		/// <summary>
		/// These four are public rather than explicit, so they can also be called on the class
		/// itself. GetCanonicalName reads the GetCanonoicalName hook.
		/// </summary>
		public int GetCanonicalName(out string pbstrNonLocalizeName) {
			pbstrNonLocalizeName = GetCanonoicalName();
			return VSConstants.S_OK;
		}
		public int GetDescription(out string pbstrDesc) {
			pbstrDesc = GetDescription();
			return VSConstants.S_OK;
		}
		public int GetDisplayName(out string pbstrDisplayName) {
			pbstrDisplayName = GetDisplayName();
			return VSConstants.S_OK;
		}
		public int GetMergingPriority(out int piMergingPriority) {
			piMergingPriority = GetMergingPriority();
			return VSConstants.S_OK;
		}

		// IVsHiColorItem members

		protected virtual Color GetHiForegroundColor() {
			return Color.Empty;
		}
		protected virtual Color GetHiBackgroundColor() {
			return Color.Empty;
		}
		protected virtual Color GetHiLineColor() {
			return Color.Empty;
		}

		/// <summary>
		/// Maps the requested element to a high-contrast hook and a standard COLORINDEX hook. Any
		/// element other than background, line color or foreground yields E_INVALIDARG with
		/// pcrColor set to 0.
		/// </summary>
		int IVsHiColorItem.GetColorData(int cdElement, out uint pcrColor) {
			Color HighContrastColor;
			COLORINDEX standardColor;
			switch((__tagVSCOLORDATA)cdElement) {
				case __tagVSCOLORDATA.CD_BACKGROUND:
					HighContrastColor = GetHiBackgroundColor();
					standardColor = GetBackgroundColor();
					break;
				case __tagVSCOLORDATA.CD_LINECOLOR:
					HighContrastColor = GetHiLineColor();
					standardColor = GetLineColor();
					break;
				case __tagVSCOLORDATA.CD_FOREGROUND:
					HighContrastColor = GetHiForegroundColor();
					standardColor = GetForegroundColor();
					break;
				default:
					pcrColor = 0;
					return VSConstants.E_INVALIDARG;
			}
			// An empty high-contrast color falls back to the standard index, reported as
			// 0x01000000 | n for COLORINDEX n. ColorTranslator.ToWin32 yields 0x00BBGGRR with a
			// zero high byte, so the high byte tells the two forms apart. With the default hooks
			// every high-contrast color is Color.Empty, so the index form is what gets reported.
			if (HighContrastColor.IsEmpty)
				pcrColor = 0x01000000u | (uint)standardColor;
			else pcrColor = (uint)ColorTranslator.ToWin32(HighContrastColor);
			return VSConstants.S_OK;
		}
	}
}
