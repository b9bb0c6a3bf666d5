using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// The probe of safe mode: the point's ID, then a call of the method the profiler gives by its token.
    /// </summary>
    public class SafeInjectionGenerator : InjectionGenerator
    {
        readonly int address;

        public SafeInjectionGenerator(int address, IInstructionBuilder builder)
            : base(builder)
        {
            this.address = address;
        }

        public override IEnumerable<Instruction> GetInstructions(int id)
        {
            yield return builder.BuildLdci4(id);
            yield return builder.BuildCall(address);
        }
    }
}
