using System;
using System.Threading;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>
    /// A wait that ends when Waiting is cleared (by an event handler) or its time runs out; then the handler is
    /// unsubscribed.
    /// </summary>
    class WaitToken {
        volatile bool waiting = true;
        internal Action unsubscribe;
        public bool Waiting { get { return waiting; } set { waiting = value; } }
        public void Wait(int milliseconds) {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while(waiting && DateTime.UtcNow < end)
                Thread.Sleep(5);
            unsubscribe?.Invoke();
        }
    }
}
