namespace ZenvoFen
{
    /// <summary>
    /// Defines states for testing whether a command is active within the current editing context.
    /// </summary>
    public enum ContextOption
    {
        /// <summary>
        /// Indicates this binding works only within the context of certain code elements.
        /// </summary>
        Selected,

        /// <summary>
        /// Indicates this binding does not depend on the editing context.
        /// </summary>
        Ignored,

        /// <summary>
        /// Indicates the bindings do not all use the same context option.
        /// </summary>
        Mixed

    }
}
