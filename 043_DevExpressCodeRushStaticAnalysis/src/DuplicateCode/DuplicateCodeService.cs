/*
 * Holds one process-wide duplicate-code analysis engine in a static field and looks up source
 * files through it.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode
{
    static public class DuplicateCodeService
    {
        static IDuplicateCodeAnalysisEngine _Engine;
        /// <summary>
        /// Replaces any previously registered engine; passing null makes GetSourceFile return null.
        /// </summary>
        public static void RegisterDuplicateCodeEngine(IDuplicateCodeAnalysisEngine engine)
        {
            _Engine = engine;
        }
        public static IDuplicateCodeAnalysisEngine GetAnalysisEngine()
        {
            return _Engine;
        }

        /// <summary>
        /// Returns null when no engine is registered; otherwise the lookup is left to the engine's
        /// FindSourceFile.
        /// </summary>
        public static SourceFile GetSourceFile(string filePath)
        {            
            IDuplicateCodeAnalysisEngine engine = GetAnalysisEngine();
            if (engine == null)
                return null;
            return engine.FindSourceFile(filePath);
        }
    }
}
