namespace ZenvoFen
{
    /// <summary>
    /// Defines an enumerated type for binding a command to a keyboard combination, or a mouse action.
    /// </summary>
    public enum BindingType
    {
        /// <summary>
        /// Indicates the binding uses a keyboard command.
        /// </summary>
        Keyboard,

        /// <summary>
        /// Indicates the binding uses a mouse action.
        /// </summary>
        Mouse
    }
}
