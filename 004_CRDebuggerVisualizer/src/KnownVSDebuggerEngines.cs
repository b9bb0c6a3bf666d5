/*
 * Holds one engine instance per supported language as static fields, and maps a language string to
 * the matching instance.
 */
namespace CR_DebuggerVisualizer
{
    using CR_DebuggerVisualizer.VSDebuggerEngines;

    internal static class KnownVSDebuggerEngines
    {
        public static readonly IVSDebuggerEngine CSharp = new CSharpDebugger();
        public static readonly IVSDebuggerEngine VisualBasic = new VBDebugger();
        public static readonly IVSDebuggerEngine JavaScript = new JavaScriptDebugger();
        public static readonly IVSDebuggerEngine Default = new DefaultDebugger();

        /// <summary>
        /// If no matching engine is found, <see cref="Default"/> is returned.
        /// </summary>
        public static IVSDebuggerEngine GetByLanguage(string language)
        {
            // The comparison is ordinal and case-sensitive, so a null, empty or differently cased
            // language string matches none of the three engines.
            if (language == CSharp.Language)
                return CSharp;
            if (language == VisualBasic.Language)
                return VisualBasic;
            if (language == JavaScript.Language)
                return JavaScript;
            return Default;
        }
    }
}
