/*
 * Holds the one duplicate code analysis engine for the plug-in in a static field and looks up
 * source files through it. Each registration replaces the previous engine. Lookups return null
 * while no engine is registered.
 */
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DuplicateCodeUI {
    /// <summary>
    /// Every member is static, so the registered engine is shared by all callers.
    /// </summary>
    public static class DuplicateCodeService {
        private static IDuplicateCodeAnalysisEngine _Engine;
        public static void RegisterDuplicateCodeEngine(IDuplicateCodeAnalysisEngine engine) {
            _Engine = engine;
        }
        public static IDuplicateCodeAnalysisEngine GetAnalysisEngine() {
            return _Engine;
        }
        public static SourceFile GetSourceFile(string filePath) {
            IDuplicateCodeAnalysisEngine engine = DuplicateCodeService.GetAnalysisEngine();
            if(engine == null)
                return null;
            return engine.FindSourceFile(filePath);
        }
    }
}
