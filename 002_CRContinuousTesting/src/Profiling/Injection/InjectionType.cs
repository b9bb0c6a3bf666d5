/*
 * Selects whether injection targets source sequences or IL branches.
 */
using DevExpress.ZenmeRix.MetaData;

namespace CR_ContinuousTesting.Profiling.Injection
{
    public enum InjectionType
    {
        Sequences = 1,
        ILBranches = 2
    }
}
