// Stand-in for the parts of DevExpress.Xpf.Layout.Core (the maker's WPF layout engine, not served by
// any registry) that part 097's interfaces name but do not hold. No part calls their members, so
// each is declared by name only (097's own types are not needed here, and 097 references this
// assembly).
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Layout.Core {
    public interface ILayoutElement { }
    public interface IView { }
    public interface ILayoutElementHost { }
    public interface IUIServiceProvider { }
    public interface IDragService { }
    public interface IDragServiceState { }
    public interface ITabHeaderInfo { }
    public interface ITabHeaderLayoutOptions { }
    public interface IScrollResult { }
    public interface ISupportVisitor<T> where T : class { }
    public delegate void CollectionChangedHandler<T>(object sender, T element) where T : class;
    public class ContextAction { }
    public class LayoutElementCollection : Collection<ILayoutElement> { }
    public class UIChildren { }
    public class LayoutElementHitInfo { }
}
namespace DevExpress.Xpf.Layout.Core.Platform {
    public class MouseEventArgs : EventArgs { }
}
