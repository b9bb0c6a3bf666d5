namespace ZenvoFen
{
    /// <summary>
    /// Defines possible states of a shortcut folder enabled property.
    /// </summary>
    public enum FolderEnabledState
    {
        /// <summary>
        /// Indicates this folder is enabled.
        /// </summary>
        Enabled,

        /// <summary>
        /// Indicates this folder is disabled.
        /// </summary>
        Disabled,

        /// <summary>
        /// Indicates the subfolders contained by this folder do not all share the same enabled state.
        /// </summary>
        Mixed

    }
}
