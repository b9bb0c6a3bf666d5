/*
 * Interfaces exposing a top completion session and a closed flag, plus an internal callback
 * notified when a session's presenter changes.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio.Services {
    public interface IIntellisenseSessionStackHandler {
        ICompletionSession TopCompletionSession { get; }
        bool IsClosed { get; }
    }

    internal interface ISessionHandlerCallback {
        void OnCompletionSessionPresenterChanged(IIntellisenseSession session);
    }
}
