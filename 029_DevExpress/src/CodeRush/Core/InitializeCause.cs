namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Why the core, a monitor or a service is being initialized: CodeRush.InitializeZenmeRix passes
    /// AppStartup for a host start and PlugInInstalled otherwise; the loader passes AutoLoad and
    /// DeferrableLoadExternal for its own starts.
    /// </summary>
    public enum InitializeCause
    {
        AppStartup,
        PlugInInstalled,
        AutoLoad,
        DeferrableLoadExternal
    }
}
