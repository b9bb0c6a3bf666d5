/*
 * Declares the handler signatures for the item moved, deleting, duplicating, adding and selected
 * events and for web browser element events, each taking the sender and its own event-args type.
 */
namespace DevExpress.CodeRush.UserControls {
    public delegate void ItemMovedEventHandler(object sender, ItemMovedEventArgs e);
    public delegate void ItemDeletingEventHandler(object sender, ItemDeletingEventArgs e);
    public delegate void ItemDuplicatingEventHandler(object sender, ItemDuplicatingEventArgs e);
    public delegate void ItemAddingEventHandler(object sender, ItemAddingEventArgs e);
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
    public delegate void WebBrowserElementEventHandler(object sender, WebBrowserElementEventArgs ea);
}
