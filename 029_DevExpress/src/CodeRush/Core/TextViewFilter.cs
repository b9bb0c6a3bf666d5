/*
 * Hooks into a text view's command chain. Install registers the filter with AddCommandFilter,
 * which hands back the next command target, and every Exec and QueryStatus is passed to that
 * target unchanged. m_NextCommandTarget doubles as the installed flag, so Install and Uninstall
 * return at once when already in the matching state. The IVsTextViewFilter methods report
 * E_NOTIMPL for data tips, word extents and pair extents.
 */
using System;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.Diagnostics.TextViews;
using DevExpress.ZenmeRix.Win32;

using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.Core
{
	internal class TextViewFilter : IOleCommandTarget, IVsTextViewFilter
	{
		#region Declarations
		private IVsTextView      m_TextView;
		/// <summary>
		/// Null while the filter is not installed; set through AddCommandFilter's out parameter.
		/// </summary>
		private IOleCommandTarget m_NextCommandTarget;
		#endregion

		#region Constructors
		public TextViewFilter(IVsTextView textView) : base()
		{
			if (textView == null)
				throw new ArgumentNullException("textView");
			m_TextView = textView;
		}
		#endregion

		#region Methods
		public void Install()
		{
			if (m_NextCommandTarget != null)
				return;
			// On failure the stored target is reset to null, so the filter counts as not installed
			// and Install can be called again.
			int result = m_TextView.AddCommandFilter(this, out m_NextCommandTarget);
			if (HResult.Failed(result))
			{
				Log.SendErrorWithStackTrace("IVsTextView.AddCommandFilter() returned a bad HRESULT value (0x{0:x8}).", result);
				m_NextCommandTarget = null;
			}
		}
		public void Uninstall()
		{
			if (m_NextCommandTarget == null)
				return;
			int result = m_TextView.RemoveCommandFilter(this);
			// Cleared before the result is checked, so even a failed removal leaves the filter
			// marked as uninstalled.
			m_NextCommandTarget = null;
			if (HResult.Failed(result))
				Log.SendErrorWithStackTrace("IVsTextView.RemoveCommandFilter() returned a bad HRESULT value (0x{0:x8}).", result);
		}
		#endregion

		#region IVsTextViewFilter Members

		#region Unused Events
		int Microsoft.VisualStudio.TextManager.Interop.IVsTextViewFilter.GetDataTipText(TextSpan[] pSpan, out string pbstrText)
		{
			pbstrText = null;
			return HResult.E_NOTIMPL;
		}
		int Microsoft.VisualStudio.TextManager.Interop.IVsTextViewFilter.GetWordExtent(int iLine, int iIndex, uint dwFlags, TextSpan[] pSpan)
		{
			return HResult.E_NOTIMPL;
		}
		int Microsoft.VisualStudio.TextManager.Interop.IVsTextViewFilter.GetPairExtents(int iLine, int iIndex, TextSpan[] pSpan)
		{
			return HResult.E_NOTIMPL;
		}

		#endregion
		#endregion

		#region IOleCommandTarget Members

		/// <summary>
		/// Exec and QueryStatus call the stored next target, so they rely on Install having
		/// succeeded.
		/// </summary>
		int Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return m_NextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}

		int Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			return m_NextCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}

		#endregion
	}
}
