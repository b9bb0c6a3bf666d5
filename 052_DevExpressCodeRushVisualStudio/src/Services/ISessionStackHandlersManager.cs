/*
 * Interfaces that add, remove, test for and fetch session stack handlers keyed by WPF text view,
 * plus a provider that returns the manager.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio.Services {
    public interface ISessionStackHandlersManager {
        void RemoveSessionStackHandler(IWpfTextView wpfTextView);
        void AddSessionStackHandler(IWpfTextView wpfTextView);
        bool HasSessionStackHandler(IWpfTextView wpfTextView);
        IIntellisenseSessionStackHandler GetSessionStackHandler(IWpfTextView wpfTextView);
    }

    public interface ISessionStackHandlersManagerProvider {
        ISessionStackHandlersManager GetManager();
    }
}
