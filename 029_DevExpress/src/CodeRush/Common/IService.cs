using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// A core service as ServiceManager keeps it: found by its unique Name, initialized in
    /// registration order and finalized in reverse, each time with the cause.
    /// </summary>
    public interface IService
    {
        void InitializeService(InitializeCause cause);
        void FinalizeService(FinalizeCause cause);
        void LoaderEngineRegistered();
        string Name { get; }
    }
}
