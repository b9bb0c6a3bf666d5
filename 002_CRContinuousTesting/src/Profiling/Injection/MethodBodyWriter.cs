using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;
using System.IO;

namespace CR_ContinuousTesting.Profiling.Injection
{
    /// <summary>
    /// Writes a method body (ECMA-335 II.25.4): the fat header as given, the instructions, and the exception
    /// clauses in a fat extra data section, four-byte aligned after the code; the header's flag for more sections
    /// tells whether there are any.
    /// </summary>
    public class MethodBodyWriter : IMethodBodyWriter
    {
        const byte MoreSects = 0x08;
        const int EHTable = 0x01;
        const int FatFormat = 0x40;
        const int FatClauseSize = 24;

        public byte[] Write(MethodHeader header, List<Instruction> instructions, List<ExceptionHandlerData> exceptionRegions)
        {
            bool hasRegions = exceptionRegions != null && exceptionRegions.Count > 0;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                byte[] data = (byte[])header.Data.Clone();
                data[0] = hasRegions ? (byte)(data[0] | MoreSects) : (byte)(data[0] & ~MoreSects);
                writer.Write(data);
                foreach (Instruction instruction in instructions)
                {
                    short value = instruction.OpCode.Value;
                    if (instruction.OpCode.Size == 2)
                        writer.Write((byte)(value >> 8));
                    writer.Write((byte)value);
                    if (instruction.RawArgument != null)
                        writer.Write(instruction.RawArgument);
                }
                if (hasRegions)
                {
                    while (stream.Length % 4 != 0)
                        writer.Write((byte)0);
                    // Kind and size share the section's first four bytes: the size (the clauses and these four
                    // bytes) in the upper three.
                    writer.Write(EHTable | FatFormat | ((4 + FatClauseSize * exceptionRegions.Count) << 8));
                    foreach (ExceptionHandlerData region in exceptionRegions)
                    {
                        writer.Write((uint)region.Type);
                        writer.Write(region.TryOffset);
                        writer.Write(region.TryLength);
                        writer.Write(region.HandlerOffset);
                        writer.Write(region.HandlerLength);
                        writer.Write(region.ExceptionClassTokenOrFilterOffset);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
