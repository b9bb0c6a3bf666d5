/*
 * Tracks the top session of one Intellisense session stack by listening for changes to its
 * Sessions collection. After each change, TopSession is set to the stack's current top.
 * TopCompletionSession changes only when that top is a completion session. Close unsubscribes and
 * detaches from the stack, and calling it again does nothing.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.VisualStudio.Services {
    internal class VSIntellisenseSessionStackHandler : IIntellisenseSessionStackHandler {
        bool isClosed;
        internal IIntellisenseSessionStack Stack { get; set; }
        internal IIntellisenseSession TopSession { get; set; }
        public ICompletionSession TopCompletionSession { get; set; }
        public VSIntellisenseSessionStackHandler(IIntellisenseSessionStack intellisenseSessionsStack) {
            this.Stack = intellisenseSessionsStack;
            // Sessions is cast to INotifyCollectionChanged to receive change events; if no
            // collection exists, the handler never updates.
            if (Stack.Sessions != null)
                ((INotifyCollectionChanged)Stack.Sessions).CollectionChanged += new NotifyCollectionChangedEventHandler(ehSessionsCollectionChanged);
        }
        void ehSessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (Stack == null)
                return;
            var topSession = Stack.TopSession;
            if (topSession != TopSession)
                TopSession = topSession;

            // A top session that is not a completion session, or an empty stack, leaves
            // TopCompletionSession at the last completion session seen.
            var topCompletionSession = topSession as ICompletionSession;
            if (topCompletionSession != null && topCompletionSession != TopCompletionSession)
                TopCompletionSession = topCompletionSession;
        }
        public void Close() {
            if (isClosed)
                return;
            if (Stack == null)
                return;
            if (Stack.Sessions != null)
                ((INotifyCollectionChanged)Stack.Sessions).CollectionChanged -= ehSessionsCollectionChanged;
            // Clearing Stack makes any later collection-change callback return at once.
            Stack = null;
            isClosed = true;
        }

        public bool IsClosed { get { return isClosed; } }
    }
}
