/*
 * Checks whether the profiler DLL needs registering and registers it through regsvr32.
 */
namespace CR_ContinuousTesting.Profiling
{
    public interface IProfilingRegistration
    {
        bool NeedRegisterDll(string path, string guid, bool x64);
        bool RegisterViaRegsvr32(string path);
    }
}
