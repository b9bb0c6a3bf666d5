namespace ZenvoFen
{
    /// <summary>
    /// Defines an enumerated type for the two possible multi-keyboard combinations that can construct a
    /// single command shortcut.
    /// </summary>
    public enum ShortcutKey
    {
        /// <summary>
        /// Indicates no keys are valid in the current context.
        /// </summary>
        None,

        /// <summary>
        /// Indicates the first key combination in a shortcut.
        /// </summary>
        FirstKey,
        
        /// <summary>
        /// Indicates the second key combination in a shortcut. 
        /// </summary>
        SecondKey
    }
}
