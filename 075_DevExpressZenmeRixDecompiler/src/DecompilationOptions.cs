using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
    public class DecompilationOptions {
        public ParserLanguageID Language;
        public bool UsePDBSymbols;
        public static DecompilationOptions Default {
            // Returns a fresh instance each time, so changes to it never leak into other callers.
            get { return new DecompilationOptions(); }
        }
        public bool DecompileAnonymousMethods = true;
        public bool EnableNormalization = true;
    }
}
