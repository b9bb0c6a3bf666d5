namespace FeatureAdvisor
{
    /// <summary>
    /// Where an advice is shown to the user.
    /// </summary>
    public enum FeatureAdvisorNotification
    {
        Margin,
        StatusBar,
        SmallIcon,
        // The message strip in the top margin, as the history names it.
        SeparateLine = Margin
    }
}
