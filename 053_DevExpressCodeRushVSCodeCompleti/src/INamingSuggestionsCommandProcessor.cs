/*
 * Declares the calls used to query, trigger, refresh, commit or dismiss a naming-suggestions
 * completion session, including the Visual Studio session itself.
 */
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	public interface INamingSuggestionsCommandProcessor {
		bool IsSessionActive();
		bool TryDismissSession();
		bool TryCommitOrDismissSession(bool handledByCommit = true, bool forceCommitFirstCompletion = false);
		bool TryTriggerSession(TriggerType triggerType);
		void RefreshSession();
		void DismissVSSession();
	}
}
