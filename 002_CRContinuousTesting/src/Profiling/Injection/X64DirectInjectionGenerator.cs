using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// The probe of a 64-bit process: the point's ID, the profiler's function address (eight bytes), then an
    /// indirect call by the signature the profiler registered.
    /// </summary>
    public class X64DirectInjectionGenerator : InjectionGenerator
    {
        readonly long address;
        readonly int signature;

        public X64DirectInjectionGenerator(long address, int signature, IInstructionBuilder builder)
            : base(builder)
        {
            this.address = address;
            this.signature = signature;
        }

        public override IEnumerable<Instruction> GetInstructions(int id)
        {
            yield return builder.BuildLdci4(id);
            yield return builder.BuildLdci8(address);
            yield return builder.BuildCalli(signature);
        }
    }
}
