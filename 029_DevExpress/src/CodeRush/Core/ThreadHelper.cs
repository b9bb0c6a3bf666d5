/*
 * Runs proc on a new thread and waits up to duration milliseconds, aborting it if still running;
 * the return value stays default(R) when proc throws or has not finished.
 */
using System;
using System.Threading;

namespace DevExpress.CodeRush.Core {
    public class ThreadHelper {
        public static R WithTimeout<R>(Func<R> proc, int duration = 500) {
            var result = default(R);
            Exception exception = null;
            var thread = new Thread(() => {
                try {
                    result = proc();
                } catch(Exception ex) {
                    exception = ex;
                }
            });
            thread.Start();
            if(!thread.Join(duration)) {
                thread.Abort();
            }
            return result;
        }
    }
}
