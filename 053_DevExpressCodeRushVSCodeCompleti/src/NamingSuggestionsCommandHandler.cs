/*
 * Sits in a text view's command chain and turns editor keystrokes into calls on the naming
 * suggestions processor, either before or after passing them to the next handler. Exec first lets
 * Escape, commit keys and the complete-word command act on an active session, and returns S_OK
 * when the processor consumed the key. Otherwise the command runs in the next handler. Afterwards,
 * Backspace or Delete refresh an open session, while identifier characters and whitespace refresh
 * a session or try to open one. When the options provider reports the feature disabled for the
 * language, every command passes straight through.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Foundation.CommandHandler;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	internal class NamingSuggestionsCommandHandler : IOleCommandTarget {
		IOleCommandTarget nextCommandHandler;
		ICommandHandlerHelper commandHelper;
		INamingSuggestionsCommandProcessor processor;
		INamingSuggestionsOptionsProvider optionsProvider;
		string language;
		public NamingSuggestionsCommandHandler(IVsTextView textViewAdapter, string language, INamingSuggestionsOptionsProvider optionsProvider, ICommandHandlerHelper commandHelper, INamingSuggestionsCommandProcessor processor) {
			this.language = language;
			this.optionsProvider = optionsProvider;
			this.commandHelper = commandHelper;
			this.processor = processor;
			// Registers this object as a filter. The returned handler receives every command this
			// filter does not consume, so it must be set before Exec or QueryStatus run.
			textViewAdapter.AddCommandFilter(this, out nextCommandHandler);
		}
		/// <summary>
		/// char.IsPunctuation treats underscore as punctuation, but underscore belongs to
		/// identifiers, so it must not commit a suggestion.
		/// </summary>
		bool IsCommitPunctuationChar(char typedChar) {
			if(!char.IsPunctuation(typedChar))
				return false;
			if(typedChar == '_')
				return false;
			return true;
		}
		bool IsIdentifierChar(char typedChar) {
			if(char.IsLetterOrDigit(typedChar))
				return true;
			if(typedChar == '_')
				return true;
			return false;
		}
		/// <summary>
		/// Decides whether a commit swallows the key. Punctuation and whitespace still reach the
		/// editor after committing, while Enter and Tab, which arrive with typedChar '\0', are
		/// consumed.
		/// </summary>
		bool NeedSetHandled(char typedChar) {
			if(IsCommitPunctuationChar(typedChar))
				return false;
			if(char.IsWhiteSpace(typedChar))
				return false;
			return true;
		}
		bool NeedTryCommitOrDismissSession(uint nCmdID, char typedChar) {
			if(nCmdID == (uint)VSConstants.VSStd2KCmdID.RETURN)
				return true;
			if(nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB)
				return true;
			if(IsCommitPunctuationChar(typedChar))
				return true;
			// Whitespace commits only into an open session; otherwise it falls through to the
			// trigger logic below.
			if(char.IsWhiteSpace(typedChar) && processor.IsSessionActive())
				return true;
			return false;
		}
		bool NeedRefreshSession(uint nCmdID) {
			if(nCmdID == (uint)VSConstants.VSStd2KCmdID.BACKSPACE)
				return true;
			if(nCmdID == (uint)VSConstants.VSStd2KCmdID.DELETE)
				return true;
			return false;
		}
		bool NeedTryTriggerSession(uint nCmdID) {
			return nCmdID == (uint)VSConstants.VSStd2KCmdID.COMPLETEWORD;
		}
		bool NeedTryToDismissSession(uint nCmdID) {
			return nCmdID == (uint)VSConstants.VSStd2KCmdID.CANCEL;
		}
		bool NeedCommitFirstCompletion(uint nCmdID) {
			return nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB;
		}
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if(!optionsProvider.IsEnabled(language))
				return nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			// Stays '\0' for every command except a typed character, so the character checks below
			// all fail for those commands.
			char typedChar = '\0';
			if(pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR)
				typedChar = (char)(ushort)commandHelper.GetObjectForNativeVariant(pvaIn);
			if(NeedTryToDismissSession(nCmdID) && processor.TryDismissSession())
				return VSConstants.S_OK;
			// Example: typing '.' into an open session commits with handled false, the processor
			// returns false, and the next handler still inserts the '.'.
			if(NeedTryCommitOrDismissSession(nCmdID, typedChar)) {
				bool handled = NeedSetHandled(typedChar);
				bool forceCommitFirstCompletion = NeedCommitFirstCompletion(nCmdID);
				if(processor.TryCommitOrDismissSession(handled, forceCommitFirstCompletion))
					return VSConstants.S_OK;
			}
			if(NeedTryTriggerSession(nCmdID)) {
				if(processor.TryTriggerSession(TriggerType.VisualStudioIntellisense))
					return VSConstants.S_OK;
			}
			int result = nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			if(NeedRefreshSession(nCmdID)) {
				if(processor.IsSessionActive()) {
					processor.RefreshSession();
					return result;
				}
			}
			else {
				// After a letter, digit or underscore is inserted, a pending Visual Studio
				// completion is dismissed. Then an open session is refreshed with the new prefix,
				// or a new session is attempted.
				if(IsIdentifierChar(typedChar)) {
					processor.DismissVSSession();
					if(processor.IsSessionActive()) {
						processor.RefreshSession();
						return result;
					}
					processor.TryTriggerSession(TriggerType.CharTyped);
					return result;
				}
				if(char.IsWhiteSpace(typedChar)) {
					processor.DismissVSSession();
					processor.TryTriggerSession(TriggerType.Space);
				}
			}
			return result;
		}
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			return nextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
		}
	}
}
