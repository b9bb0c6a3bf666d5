/*
 * Intercepts editor commands on a Visual Studio text view and, when CodeRush is loaded, its option
 * to add method call parentheses is on and the language is C# or Visual Basic, commits the
 * selected CodeRush completion on a commit command. The constructor inserts this filter into the
 * view's command chain and keeps the next handler. Exec forwards to that handler on all paths
 * except one: a non-character commit that DetectCommit does not flag for forwarding is swallowed.
 * QueryStatus always delegates.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Platform;
using DevExpress.IntelliRush;

namespace DevExpress.ZenmeRix.MefComponents {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	class CommitCompletionCommandHandler : IOleCommandTarget {
		IOleCommandTarget nextCommandHandler;
		internal CommitCompletionCommandHandler(IVsTextView textViewAdapter) {
			// AddCommandFilter places this filter ahead of the existing handlers and returns the
			// next one; Exec and QueryStatus need it to pass commands on.
			textViewAdapter.AddCommandFilter(this, out nextCommandHandler);
		}
		bool OptionsIsEnabled() {
			if (CodeRush.Intellisense == null || CodeRush.Intellisense.Options == null)
				return false;
			return CodeRush.Intellisense.Options.AddMethodCallParentheses;
		}
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if (!CodeRush.IsLoaded)
				return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			if (!OptionsIsEnabled())
				return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			if (!CodeRush.Language.IsBasic && !CodeRush.Language.IsCSharp)
				return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			// ch stays 0 unless the command is TYPECHAR, where pvaIn holds the typed character as
			// a native variant.
			char ch = (char)0;
			if (pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR)
				ch = (char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn);
			bool shouldAlertNextHandler;
			if (IntellisenseHelper.DetectCommit(pguidCmdGroup, nCmdID, ch, out shouldAlertNextHandler)) {
				if (CodeRush.Intellisense.HasSelectedCompletion()) {
					CodeRush.Intellisense.CommitCompletionSession();
					// After the commit, a typed character (ch != 0) is still forwarded so it gets
					// inserted. Any other command is forwarded only if DetectCommit asked for
					// that, and otherwise ends here with S_OK.
					if (shouldAlertNextHandler || ch != 0)
						return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
					else return VSConstants.S_OK;
				}
				// A commit command with no selected completion passes through unchanged.
				return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			}
			return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
		}
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return nextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}
	}
}
