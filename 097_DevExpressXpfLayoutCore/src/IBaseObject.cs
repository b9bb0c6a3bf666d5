/*
 * Disposable object contract that also reports whether disposal is in progress and exposes a
 * Disposed event.
 */
using System;

namespace DevExpress.Xpf.Layout.Core {
    public interface IBaseObject : IDisposable {
        bool IsDisposing { get; }
        event EventHandler Disposed;
    }
}
