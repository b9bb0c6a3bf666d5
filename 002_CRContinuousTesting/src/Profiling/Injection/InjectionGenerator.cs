using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;
using System.Linq;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// A probe: the instructions that report one point's visit to the profiler. Each pushes the point's ID and
    /// what the call needs, and ends in a call that takes them all, so the stack is as it was after it.
    /// </summary>
    public abstract class InjectionGenerator : IInjectionGenerator
    {
        protected readonly IInstructionBuilder builder;

        protected InjectionGenerator(IInstructionBuilder builder)
        {
            this.builder = builder;
        }

        public abstract IEnumerable<Instruction> GetInstructions(int id);

        public int InstructionsCount
        {
            get { return GetInstructions(0).Count(); }
        }
        public int InstructionsSize
        {
            get { return GetInstructions(0).Sum(instruction => instruction.InstructionSize); }
        }
    }
}
