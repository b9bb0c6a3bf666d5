/*
 * Disposable adapter contract that hit-tests a point against a layout element host and computes
 * detailed hit information for that point.
 */
using System;
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
    public interface ILayoutElementHostAdapter : IDisposable {
        bool HitTest(ILayoutElementHost host, Point pt);
        LayoutElementHitInfo CalcHitInfo(ILayoutElementHost host, Point pt);
    }
}
