namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Why the core, a monitor or a service is being finalized: CodeRush.FinalizeZenmeRix passes
    /// AppShutdown for a host shutdown and PlugInUninstalled otherwise; Unloading is the loader's
    /// unload of the core while the host keeps running.
    /// </summary>
    public enum FinalizeCause
    {
        AppShutdown,
        PlugInUninstalled,
        Unloading
    }
}
