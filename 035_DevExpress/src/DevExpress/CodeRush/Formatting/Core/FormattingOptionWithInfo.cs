/*
 * Pairs a FormattingOption with its FormattingOptionInfo in one serializable object whose fields
 * are internal to the assembly.
 */
namespace DevExpress.CodeRush.Formatting.Core
{
    using Microsoft.FSharp.Core;
    using System;

    [Serializable, CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class FormattingOptionWithInfo
    {
        internal FormattingOption option;
        internal FormattingOptionInfo info;
    }
}
