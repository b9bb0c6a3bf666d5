namespace FeatureAdvisor
{
    /// <summary>
    /// Where an advice is shown to the user.
    /// </summary>
    public enum FeatureAdvisorNotification
    {
        Margin,
        StatusBar,
        SmallIcon
    }
}
