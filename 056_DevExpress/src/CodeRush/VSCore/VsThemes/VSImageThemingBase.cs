/*
 * A base class with virtual hooks: Initialize stores the DTE in a private field, and ThemeDIBits
 * receives a bitmap's bytes, size, row order and background colour but does nothing unless a
 * subclass overrides it.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.VSCore.VsThemes {
	public class VSImageThemingBase  {
		EnvDTE.DTE dte;
	
		public virtual void ThemeDIBits(uint dwBitmapLength, byte[] pBitmap, uint dwPixelWidth, uint dwPixelHeight, bool fIsTopDownBitmap, uint crBackground) { }


		public virtual void Initialize(EnvDTE.DTE dte) {
			this.dte = dte;
		}
	}

}
