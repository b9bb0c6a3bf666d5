// Stand-in for the IDE NuGet extension's services (package NuGet.VisualStudio, not served here) that
// 121's NuGetEngine imports by their contract names and never calls.
namespace NuGet.VisualStudio
{
    /// <summary>The service that installs packages into a project.</summary>
    public interface IVsPackageInstaller
    {
    }

    /// <summary>The service that raises the package install and uninstall events.</summary>
    public interface IVsPackageInstallerEvents
    {
    }

    /// <summary>The service that uninstalls packages from a project.</summary>
    public interface IVsPackageUninstaller
    {
    }
}
