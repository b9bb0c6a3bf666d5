/*
 * A provider whose Execute overloads produce assembly streams and report each one through the
 * StreamAvailable event.
 */
namespace DevExpress.CodeRush.Decompiler.Loader {
    public delegate void AssemblyStreamAvailableEventHandler(AssemblyStreamAvailableEventArgs args);

    public interface IAssemblyStreamProvider {
        event AssemblyStreamAvailableEventHandler StreamAvailable;
        void Execute();
        void Execute(string initialDir);
    }
}
