/*
 * Contract for objects that raise a typed collection-changed event for reference-type items.
 */
namespace DevExpress.Xpf.Layout.Core {
    public interface ISupportNotification<T> where T : class {
        event CollectionChangedHandler<T> CollectionChanged;
    }
}
