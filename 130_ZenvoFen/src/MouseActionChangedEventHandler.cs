namespace ZenvoFen
{
    /// <summary>
    /// Defines a type for a method that handles the mouse action changed event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="ea">An object that provides mouse action "new value" and "old value" information.</param>
    public delegate void MouseActionChangedEventHandler(object sender, MouseActionChangedEventArgs ea);
}
