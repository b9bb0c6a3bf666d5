/*
 * Produces the IL instructions to inject for an ID, with their count and total size.
 */
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;
namespace CR_ContinuousTesting.Profiling.Injection
{
    public interface IInjectionGenerator
    {
        IEnumerable<Instruction> GetInstructions(int id);
        int InstructionsCount { get; }
        int InstructionsSize { get; }
    }
}
