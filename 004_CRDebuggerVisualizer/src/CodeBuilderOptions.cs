/*
 * Holds an immutable set of four flags that control how generated code names types and writes
 * DateTime values. The constructor is private, so the only instances are the two presets at the
 * bottom, which callers pick between rather than mixing flags.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class CodeBuilderOptions
    {
        private readonly bool _UseGlobalQualifier;
        private readonly bool _FullyQualifyTypes;
        private readonly bool _UseBuiltInTypes;
        private readonly bool _UseTicksForDateTime;

        /// <summary>
        /// The parameter order differs from the field order, so preset arguments must follow this
        /// signature.
        /// </summary>
        private CodeBuilderOptions(bool useGlobalQualifier, bool useBuiltInTypes, bool fullyQualifyTypes, bool useTicksForDateTime)
        {
            _UseTicksForDateTime = useTicksForDateTime;
            _FullyQualifyTypes = fullyQualifyTypes;
            _UseGlobalQualifier = useGlobalQualifier;
            _UseBuiltInTypes = useBuiltInTypes;
        }

        public bool UseBuiltInTypes
        {
            get { return _UseBuiltInTypes; }
        }
        public bool UseGlobalQualifier
        {
            get { return _UseGlobalQualifier; }
        }
        public bool FullyQualifyTypes
        {
            get { return _FullyQualifyTypes; }
        }
        public bool UseTicksForDateTime
        {
            get { return _UseTicksForDateTime; }
        }

        /// <summary>
        /// HumanReadable uses built-in type keywords and no global or full qualification, while
        /// MachineReadable turns on global and full qualification and ticks for DateTime and turns
        /// off built-in keywords.
        /// </summary>
        public static readonly CodeBuilderOptions HumanReadable = new CodeBuilderOptions(false, true, false, false);
        public static readonly CodeBuilderOptions MachineReadable = new CodeBuilderOptions(true, false, true, true);
    }
}
