namespace NuGet.VisualStudio
{
    /// <summary>
    /// Stands in for the IDE NuGet extension's service that uninstalls packages from a project (its package is not served
    /// here). NuGetEngine only imports it by its contract name and calls none of its members.
    /// </summary>
    public interface IVsPackageUninstaller
    {
    }
}
