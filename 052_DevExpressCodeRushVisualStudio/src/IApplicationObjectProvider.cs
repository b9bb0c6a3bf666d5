/*
 * Exposes the Visual Studio automation DTE object to its consumers.
 */
namespace DevExpress.CodeRush.VisualStudio
{
    public interface IApplicationObjectProvider
    {
        EnvDTE.DTE ApplicationObject { get; }
    }
}
