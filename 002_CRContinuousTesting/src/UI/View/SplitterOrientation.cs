namespace CR_ContinuousTesting.UI.View
{
    /// <summary>
    /// Layout of the split panes; Collapsed shows one pane.
    /// </summary>
    public enum SplitterOrientation
    {
        Collapsed,
        Horizontal,
        Vertical,
        /// <summary>The split container's name for Collapsed.</summary>
        None = Collapsed
    }
}
