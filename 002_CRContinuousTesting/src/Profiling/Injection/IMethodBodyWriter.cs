/*
 * Serializes a method header, an instruction list and the exception regions into a method body
 * byte array.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace CR_ContinuousTesting.Profiling.Injection
{
    public interface IMethodBodyWriter
    {
        byte[] Write(MethodHeader header,
            List<Instruction> instructions,
            List<ExceptionHandlerData> exceptionRegions);
    }
}
