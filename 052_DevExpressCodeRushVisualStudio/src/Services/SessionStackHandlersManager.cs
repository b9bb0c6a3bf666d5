/*
 * Keeps one Intellisense session-stack handler for each WPF text view. AddSessionStackHandler asks
 * the stack-map service for the view's stack and wraps it in a VSIntellisenseSessionStackHandler.
 * Lookup methods return false or null for a null or unknown view. RemoveSessionStackHandler closes
 * the handler before dropping it, so the handler stops listening to its stack.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualStudio.Services {
    internal class SessionStackHandlersManager : ISessionStackHandlersManager {
        /// <summary>
        /// Keyed by text view. Each view has at most one entry, and an entry lasts until
        /// RemoveSessionStackHandler is called for that view.
        /// </summary>
        Dictionary<ITextView, VSIntellisenseSessionStackHandler> handlers = new Dictionary<ITextView, VSIntellisenseSessionStackHandler>();
        IIntellisenseSessionStackMapService stackMapService;
        internal SessionStackHandlersManager(IIntellisenseSessionStackMapService stackMapService) {
            this.stackMapService = stackMapService;
        }

        public bool HasSessionStackHandler(IWpfTextView wpfTextView) {
            if (wpfTextView == null)
                return false;
            return handlers.ContainsKey(wpfTextView);
        }

        public IIntellisenseSessionStackHandler GetSessionStackHandler(IWpfTextView wpfTextView) {
            if (wpfTextView == null)
                return null;
            VSIntellisenseSessionStackHandler handler;
            if (handlers.TryGetValue(wpfTextView, out handler))
                return handler;
            return null;
        }

        public void RemoveSessionStackHandler(IWpfTextView wpfTextView) {
            if (!HasSessionStackHandler(wpfTextView))
                return;
            VSIntellisenseSessionStackHandler handler = handlers[wpfTextView];
            if (handler != null)
                handler.Close();
            handlers.Remove(wpfTextView);
        }

        public void AddSessionStackHandler(IWpfTextView wpfTextView) {
            var stack = stackMapService.GetStackForTextView(wpfTextView);
            if (stack == null)
                return;
            // Dictionary.Add throws ArgumentException if the view already has a handler, so
            // callers check HasSessionStackHandler first. If the view has no stack, no entry is
            // added.
            handlers.Add(wpfTextView, new VSIntellisenseSessionStackHandler(stack));
        }
    }
}
