/*
 * Wraps another suggested-actions provider so that its actions are collected once on a background
 * task and cached. A caller can then wait briefly and invoke the lone action directly, or hand
 * this wrapper to a smart-tag session as its provider. StartCollectingActions launches the task,
 * SetActions stores the result under a lock, and GetActions and InvokeSingleActionSucceed read it.
 * The cancellation source is shared by SetActions and StopCollectingItems, and whichever of them
 * swaps it to null first is the one that disposes it, so it is disposed once.
 */
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    internal class SingleActionInvoker : ISuggestedActionsProvider {
        CancellationTokenSource cancellationTokenSource;
        Task<IEnumerable<ISuggestedAction>> collector;
        IEnumerable<ISuggestedAction> actions;
        ISuggestedActionsProvider provider;
        public SingleActionInvoker(ISuggestedActionsProvider provider) {
            if(provider == null)
                throw new ArgumentNullException("provider");
            this.provider = provider;
        }
        /// <summary>
        /// Always false, so when the services pass this wrapper back into StartSessionAtCaret, that
        /// call opens the menu instead of wrapping the wrapper again.
        /// </summary>
        public bool AllowInvokeSingleActionInShortcut => false;
        public bool CanPinResult => provider.CanPinResult;
        public void PinResult(string header, IEnumerable<ISuggestedAction> filteredResult) => provider.PinResult(header, filteredResult);
        public void StartCollectingActions() {
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            // The task blocks until the provider's GetActions and the SetActions continuation
            // finish. If StopCollectingItems cancels the token, the wait throws, the exception is
            // swallowed, and the task returns whatever was stored, which may be null.
            collector = Task.Run<IEnumerable<ISuggestedAction>>(() => {
                var context = new DefaultSmartTagSessionContext(token, null);
                try {
                    provider
                        .GetActions(context)
                        .ContinueWith((t) => SetActions(t, context))
                        .Wait(token);
                } catch(OperationCanceledException) {
                }
                return actions;
            });
        }
        public async Task GetActions(ISmartTagSessionContext context) {
            if(collector == null)
                StartCollectingActions();
            // Starts collection lazily if nothing started it, then copies the cached result into
            // the caller's context once the single collector task finishes, so repeated calls
            // never query the provider again.
            await collector.ContinueWith((t) => context.AddRange(t.Result)).ConfigureAwait(false);
        }
        void SetActions(Task task, DefaultSmartTagSessionContext context) {
            if(task == null)
                return;
            lock(this)
                actions = context.SuggestedActions;
            var source = Interlocked.Exchange(ref cancellationTokenSource, null);
            if(source != null)
                source.Dispose();
        }
        internal void WaitResult(int milliseconds) {
            if(collector == null)
                return;
            collector.Wait(milliseconds);
        }
        /// <summary>
        /// Succeeds only when exactly one action was collected and, if that action has nested
        /// actions, at most one of those. Two nested actions fail, one nested action replaces the
        /// outer action, and zero keep the outer one. Any exception, including reading actions
        /// before any are stored, is logged and yields false.
        /// </summary>
        internal bool InvokeSingleActionSucceed() {
            try {
                List<ISuggestedAction> list = null;
                lock(this)
                    list = actions.ToList();
                if(list == null || list.Count != 1)
                    return false;
                var action = list[0];
                if(action == null)
                    return false;
                var nested = action.GetNestedActions();
                if(nested != null) {
                    var values = nested.WaitForResult();
                    if(values != null) {
                        int count = values.Count();
                        if(count > 1)
                            return false;
                        if(count == 1)
                            action = values.FirstOrDefault();
                    }
                }
                if(action == null)
                    return false;
                action.Invoke();
                return true;
            } catch(Exception ex) {
                Log.SendException(ex);
                return false;
            }
        }
        /// <summary>
        /// Cancels an unfinished collection; once SetActions has run, the source is already null
        /// and this does nothing.
        /// </summary>
        public void StopCollectingItems() {
            var source = Interlocked.Exchange(ref cancellationTokenSource, null);
            if(source != null) {
                source.Cancel();
                source.Dispose();
            }
        }
        public ISuggestedAction GetDefaultAction() => null;
        public ISuggestedActionsProvider Provider => provider;
    }
}
