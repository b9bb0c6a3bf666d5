using CR_ContinuousTesting.Core;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// Rewrites a method body as the runtime is about to compile it: before the instruction at each point's IL
    /// offset (the source sequences' or the IL branches', as the injection type says) it puts the generator's
    /// probe for the point's ID. What led to that instruction (branches, switches, the exception clauses' bounds)
    /// leads to its probe, short branches that no longer reach take their long form, and the header gets the new
    /// code size and room on the stack for the probe.
    /// </summary>
    public class Injector
    {
        class Item
        {
            public Instruction Instruction;
            public int[] Targets;
            public int Offset;
        }

        readonly InjectionType type;
        readonly IInstructionBuilder builder;
        readonly IInjectionGenerator generator;
        readonly IMethodBodyWriter writer;
        readonly SequencePoint[] sequences;
        readonly ILBranchPoint[] branches;

        public Injector(InjectionType type, IInstructionBuilder builder, IInjectionGenerator generator, IMethodBodyWriter writer, SequencePoint[] sequences, ILBranchPoint[] branches)
        {
            this.type = type;
            this.builder = builder;
            this.generator = generator;
            this.writer = writer;
            this.sequences = sequences;
            this.branches = branches;
        }

        /// <summary>The IDs of the points at each IL offset.</summary>
        ILookup<int, int> GetPoints()
        {
            if (type == InjectionType.Sequences)
                return (sequences ?? new SequencePoint[0]).ToLookup(point => point.Offset, point => point.ID);
            return (branches ?? new ILBranchPoint[0]).ToLookup(point => point.Offset, point => point.ID);
        }

        /// <summary>The offsets a branch or switch leads to, from the displacements after the instruction.</summary>
        static int[] GetTargets(Instruction instruction)
        {
            int next = instruction.Offset + instruction.InstructionSize;
            switch (instruction.OpCode.OperandType)
            {
                case OperandType.ShortInlineBrTarget:
                case OperandType.InlineBrTarget:
                    return new[] { next + (int)instruction.Argument };
                case OperandType.InlineSwitch:
                    return ((List<int>)instruction.Argument).Select(displacement => next + displacement).ToArray();
                default:
                    return null;
            }
        }

        public byte[] Inject(byte[] source)
        {
            MethodHeader header;
            List<Instruction> instructions;
            List<ExceptionHandlerData> regions;
            MethodDefHelper.ReadMethodDefScheme(source, source.Length, out header, out instructions, out regions);
            ILookup<int, int> points = GetPoints();

            // Each old offset starts at the first item put there: the probe before the instruction where there is one.
            var items = new List<Item>();
            var starts = new Dictionary<int, Item>();
            foreach (Instruction instruction in instructions)
            {
                int first = items.Count;
                foreach (int id in points[instruction.Offset])
                    foreach (Instruction probe in generator.GetInstructions(id))
                        items.Add(new Item { Instruction = probe });
                items.Add(new Item { Instruction = instruction, Targets = GetTargets(instruction) });
                starts[instruction.Offset] = items[first];
            }
            var end = new Item();
            starts[header.MethodSize] = end;

            int codeSize = Layout(items, starts, end);
            foreach (Item item in items.Where(item => item.Targets != null))
                item.Instruction = Encode(item, starts);
            foreach (Item item in items.Where(item => item.Targets == null && item.Instruction.Offset != item.Offset))
                item.Instruction = new Instruction(item.Offset, item.Instruction.OpCode, item.Instruction.RawArgument, item.Instruction.Argument);

            if (regions != null)
                for (int i = 0; i < regions.Count; i++)
                    regions[i] = Move(regions[i], starts);
            header.MethodSize = codeSize;
            // Every probe instruction but the last pushes a value, which the last takes.
            int maxStack = BitConverter.ToUInt16(header.Data, 2) + generator.InstructionsCount - 1;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)Math.Min(maxStack, ushort.MaxValue)), 0, header.Data, 2, 2);
            return writer.Write(header, items.Select(item => item.Instruction).ToList(), regions);
        }

        /// <summary>
        /// Gives each item its new offset, expanding the short branches whose displacement no longer fits in a byte
        /// (each expansion moves what follows, so it goes on until none is left); returns the new code size.
        /// </summary>
        int Layout(List<Item> items, Dictionary<int, Item> starts, Item end)
        {
            while (true)
            {
                int offset = 0;
                foreach (Item item in items)
                {
                    item.Offset = offset;
                    offset += item.Instruction.InstructionSize;
                }
                end.Offset = offset;
                bool expanded = false;
                foreach (Item item in items.Where(item => item.Targets != null && item.Instruction.OpCode.OperandType == OperandType.ShortInlineBrTarget))
                {
                    int displacement = starts[item.Targets[0]].Offset - (item.Offset + item.Instruction.InstructionSize);
                    if (displacement >= sbyte.MinValue && displacement <= sbyte.MaxValue)
                        continue;
                    item.Instruction = item.Instruction.OpCode.Value == OpCodes.Leave_S.Value
                        ? builder.ExpandLeave(item.Instruction)
                        : builder.ExpandBranch(item.Instruction);
                    expanded = true;
                }
                if (!expanded)
                    return offset;
            }
        }

        /// <summary>A branch or switch at its new offset, with the displacements to its targets' new offsets.</summary>
        static Instruction Encode(Item item, Dictionary<int, Item> starts)
        {
            Instruction instruction = item.Instruction;
            int next = item.Offset + instruction.InstructionSize;
            int[] displacements = item.Targets.Select(target => starts[target].Offset - next).ToArray();
            switch (instruction.OpCode.OperandType)
            {
                case OperandType.ShortInlineBrTarget:
                    return new Instruction(item.Offset, instruction.OpCode, new[] { (byte)(sbyte)displacements[0] }, displacements[0]);
                case OperandType.InlineBrTarget:
                    return new Instruction(item.Offset, instruction.OpCode, BitConverter.GetBytes(displacements[0]), displacements[0]);
                default:
                    byte[] raw = BitConverter.GetBytes(displacements.Length).Concat(displacements.SelectMany(BitConverter.GetBytes)).ToArray();
                    return new Instruction(item.Offset, instruction.OpCode, raw, displacements.ToList());
            }
        }

        /// <summary>An exception clause over the new offsets; a filter's offset moves too, a class token stays.</summary>
        static ExceptionHandlerData Move(ExceptionHandlerData region, Dictionary<int, Item> starts)
        {
            int tryStart = starts[(int)region.TryOffset].Offset;
            int handlerStart = starts[(int)region.HandlerOffset].Offset;
            region.TryLength = (uint)(starts[(int)(region.TryOffset + region.TryLength)].Offset - tryStart);
            region.HandlerLength = (uint)(starts[(int)(region.HandlerOffset + region.HandlerLength)].Offset - handlerStart);
            region.TryOffset = (uint)tryStart;
            region.HandlerOffset = (uint)handlerStart;
            if (region.Type == ExceptionHandlerType.ExceptionFilterAndHanlderClause)
                region.ExceptionClassTokenOrFilterOffset = (uint)starts[(int)region.ExceptionClassTokenOrFilterOffset].Offset;
            return region;
        }
    }
}
