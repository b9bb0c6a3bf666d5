/*
 * Hands out a Visual Studio Shell ServiceProvider for service lookups.
 */
namespace DevExpress.CodeRush.VisualStudio
{
    public interface IVsServiceProvider
    {
        Microsoft.VisualStudio.Shell.ServiceProvider GetVsServiceProvider();
    }
}
