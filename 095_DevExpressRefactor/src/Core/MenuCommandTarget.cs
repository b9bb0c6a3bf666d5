/*
 * Routes Visual Studio menu commands in the Guids.CMDID_Refactor group to refactoring providers. A
 * command ID is turned into an array index by subtracting FirstRefactoringCommandId. Exec runs the
 * provider at that index. QueryStatus hides the command when the active language is unsupported,
 * when a refactoring is already active, or when the ID falls outside the array; otherwise it
 * enables the command and, if asked, writes the provider's menu caption into the caller's
 * OLECMDTEXT buffer.
 */
using System;

using Microsoft.VisualStudio.OLE.Interop;

using System.Runtime.InteropServices;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace DevExpress.Refactor.Core {
	public class MenuCommandTarget : IOleCommandTarget {
		/// <summary>
		/// Command IDs map to indices by subtraction: ID 8195 selects _Refactorings[2], and an ID
		/// below 8193 gives a negative index that is rejected.
		/// </summary>
		private const int FirstRefactoringCommandId = 8193;
		private const int S_OK = 0;
		private const int E_UNEXPECTED = -2147418113;
		private const int E_INVALIDARG = -2147024809;
		private const int OLECMDERR_UNKNOWNGROUP = -2147221245;

		private RefactoringProviderBase[] _Refactorings;

		public MenuCommandTarget(RefactoringProviderBase[] refactorings) {
			SetRefactorings(refactorings);
		}
		private static T PtrToStructure<T>(IntPtr ptr) where T : struct {
			return (T)Marshal.PtrToStructure(ptr, typeof(T));
		}
		private static void SetText(IntPtr pCmdText, string text) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}

			Char[] chars = text.ToCharArray();
			// The text is written into native memory through field offsets because the structure
			// read below is a managed copy, and changing it would not reach the caller.
			IntPtr offsetOfszText = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz");
			IntPtr offsetOfcchActual = Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual");
			OLECMDTEXT oleCmdText = PtrToStructure<OLECMDTEXT>(pCmdText);

			// One slot is kept for the terminating null. With cwBuf 10 and a 20-character caption,
			// 9 characters are copied, a null goes at character 9 (byte offset 18, since each
			// UTF-16 char is 2 bytes), and cwActual becomes 10.
			int dimension = Math.Min((int)oleCmdText.cwBuf - 1, chars.Length);
			Marshal.Copy(chars, 0, new IntPtr(pCmdText.ToInt64() + offsetOfszText.ToInt64()), dimension);
			Marshal.WriteInt16(new IntPtr(pCmdText.ToInt64() + offsetOfszText.ToInt64() + dimension * 2), 0);
			Marshal.WriteInt32(new IntPtr(pCmdText.ToInt64() + offsetOfcchActual.ToInt64()), dimension + 1);
		}
		/// <summary>
		/// A null array is replaced by an empty one, so Exec and QueryStatus can read Length
		/// without a null check.
		/// </summary>
		public void SetRefactorings(RefactoringProviderBase[] refactorings) {
			_Refactorings = refactorings;
			if(_Refactorings == null) {
				_Refactorings = new RefactoringProviderBase[0];
			}
		}
		#region IOleCommandTarget Members
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if(pguidCmdGroup == Guids.CMDID_Refactor) {
				int index = ((int)nCmdID - FirstRefactoringCommandId);
				if(index < 0 || index >= _Refactorings.Length) {
					return E_UNEXPECTED;
				}
				_Refactorings[index].Execute();
				return S_OK;
			}
			return OLECMDERR_UNKNOWNGROUP;
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			// Only a single command per call is accepted; any other array size is rejected.
			if(prgCmds == null || prgCmds.Length != 1) {
				return E_INVALIDARG;
			}
			prgCmds[0].cmdf = 0;
			if(pguidCmdGroup == Guids.CMDID_Refactor) {
				if(!RefactorLanguageFilter.IsActiveLanguageSupported()) {
					prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
					return S_OK;
				}
				if(DevExpress.CodeRush.Core.CodeRush.Refactoring.IsActive) {
					prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
					return S_OK;
				}
				// The enabled state is set before the range check and is overwritten with
				// invisible when the index is out of range.
				prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_ENABLED;
				int index = ((int)prgCmds[0].cmdID - FirstRefactoringCommandId);
				if(index < 0 || index >= _Refactorings.Length) {
					prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED | (uint)OLECMDF.OLECMDF_INVISIBLE;
					return S_OK;
				}
				if(pCmdText != IntPtr.Zero) {
					OLECMDTEXT oleCmdText = PtrToStructure<OLECMDTEXT>(pCmdText);
					OLECMDTEXTF cmdtextf = (OLECMDTEXTF)oleCmdText.cmdtextf;
					if(cmdtextf != OLECMDTEXTF.OLECMDTEXTF_NONE) {
						// The element must be a RefactoringProvider for this cast to give its
						// UIStrings caption.
						string description = ((RefactoringProvider)_Refactorings[index]).UIStrings.MenuCaption;
						SetText(pCmdText, description);
					}
				}
				return S_OK;
			}

			return OLECMDERR_UNKNOWNGROUP;
		}
		#endregion
	}
}
