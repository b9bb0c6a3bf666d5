using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
    /// <summary>
    /// Defines a type for a method that handles the key-changed events.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="ea">An object that provides "new value" and "old value" information.</param>
    public delegate void KeyChangedEventHandler(object sender, KeyChangedEventArgs ea);
}
