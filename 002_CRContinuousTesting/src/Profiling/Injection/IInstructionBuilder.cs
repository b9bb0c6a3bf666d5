/*
 * Builds IL instructions for integer constants, calls and indirect calls, and expands branch and
 * leave instructions; ExpandInstructionSize reports the size tied to an expansion.
 */
using DevExpress.ZenmeRix.MetaData;

namespace CR_ContinuousTesting.Profiling.Injection
{
    public interface IInstructionBuilder
    {
        int ExpandInstructionSize { get; }

        Instruction BuildLdci4(int value);
        Instruction BuildLdci8(long value);
        Instruction BuildCall(int address);
        Instruction BuildCalli(int signature);


        Instruction ExpandBranch(Instruction instruction);
        Instruction ExpandLeave(Instruction instruction);
    }
}
