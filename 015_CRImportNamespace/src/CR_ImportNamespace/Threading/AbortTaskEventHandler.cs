/*
 * Declares the callback for a task provider's AbortTask event, which receives plain EventArgs.
 */
using System;

namespace CR_ImportNamespace.Threading {
    public delegate void AbortTaskEventHandler(EventArgs ea);
}
