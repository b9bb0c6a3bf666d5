using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// Builds the IL instructions of a probe (constants, a call by token, an indirect call by signature token) and
    /// the long forms of short branches, whose one-byte displacement can't reach past what was injected.
    /// </summary>
    public class InstructionBuilder : IInstructionBuilder
    {
        const int ShortDisplacementSize = 1;
        const int LongDisplacementSize = 4;
        static readonly Dictionary<short, OpCode> longForms = LoadLongForms();

        /// <summary>Each short branch opcode (a field of OpCodes named with "_S") with the opcode of its long form.</summary>
        static Dictionary<short, OpCode> LoadLongForms()
        {
            var result = new Dictionary<short, OpCode>();
            foreach (FieldInfo field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var opCode = (OpCode)field.GetValue(null);
                if (opCode.OperandType == OperandType.ShortInlineBrTarget)
                    result[opCode.Value] = (OpCode)typeof(OpCodes).GetField(field.Name.Substring(0, field.Name.Length - 2)).GetValue(null);
            }
            return result;
        }

        public int ExpandInstructionSize
        {
            get { return LongDisplacementSize - ShortDisplacementSize; }
        }

        public Instruction BuildLdci4(int value)
        {
            return new Instruction(0, OpCodes.Ldc_I4, BitConverter.GetBytes(value), value);
        }
        public Instruction BuildLdci8(long value)
        {
            return new Instruction(0, OpCodes.Ldc_I8, BitConverter.GetBytes(value), value);
        }
        /// <summary>A call of the method whose token is given.</summary>
        public Instruction BuildCall(int address)
        {
            return new Instruction(0, OpCodes.Call, BitConverter.GetBytes(address), (uint)address);
        }
        /// <summary>An indirect call of the address on the stack, by the token of its stand-alone signature.</summary>
        public Instruction BuildCalli(int signature)
        {
            return new Instruction(0, OpCodes.Calli, BitConverter.GetBytes(signature), (uint)signature);
        }
        public Instruction ExpandBranch(Instruction instruction)
        {
            return Expand(instruction);
        }
        public Instruction ExpandLeave(Instruction instruction)
        {
            return Expand(instruction);
        }
        /// <summary>The long form keeps the displacement; an instruction in its long form already is returned as it is.</summary>
        static Instruction Expand(Instruction instruction)
        {
            OpCode longForm;
            if (!longForms.TryGetValue(instruction.OpCode.Value, out longForm))
                return instruction;
            int displacement = (int)instruction.Argument;
            return new Instruction(instruction.Offset, longForm, BitConverter.GetBytes(displacement), displacement);
        }
    }
}
