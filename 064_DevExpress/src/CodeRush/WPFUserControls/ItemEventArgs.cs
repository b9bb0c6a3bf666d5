using System;

namespace DevExpress.CodeRush.WPFUserControls {
    /// <summary>The item a list asks its host to act on (for example to edit); it may be null.</summary>
    public class ItemEventArgs : EventArgs {
        public ItemEventArgs(object item) {
            Item = item;
        }
        public object Item { get; private set; }
    }
}
