namespace ZenvoFen
{
    /// <summary>
    /// Describes whether the pressed key combination matches all, or just the first key combination
    /// in a shortcut, used by the key transformer.
    /// </summary>
    public enum MatchQuality
    {
        /// <summary>
        /// Indicates the pressed keyboard combination does not match the shortcut.
        /// </summary>
        NoMatch, 

        /// <summary>
        /// Indicates the combination pressed matches only one of two possible in the shortcut.
        /// </summary>
        FirstKeyMatches, 

        /// <summary>
        /// Indicates the combination pressed matches the shortcut.
        /// </summary>
        FullMatch
    }
}
