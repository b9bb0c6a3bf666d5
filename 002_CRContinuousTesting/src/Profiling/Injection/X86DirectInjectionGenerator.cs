using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// The probe of a 32-bit process: the point's ID, the profiler's function address, then an indirect call by
    /// the signature the profiler registered.
    /// </summary>
    public class X86DirectInjectionGenerator : InjectionGenerator
    {
        readonly int address;
        readonly int signature;

        public X86DirectInjectionGenerator(int address, int signature, IInstructionBuilder builder)
            : base(builder)
        {
            this.address = address;
            this.signature = signature;
        }

        public override IEnumerable<Instruction> GetInstructions(int id)
        {
            yield return builder.BuildLdci4(id);
            yield return builder.BuildLdci4(address);
            yield return builder.BuildCalli(signature);
        }
    }
}
