/*
 * Counts how often each pair of source file and include file has been recorded, in one static
 * table shared by every caller. PreprocessingContext is the key: Equals compares both paths, and
 * the hash is that of their concatenation. UseHeaderFile adds one to a pair's count and
 * CheckForCycling reads it, giving -1 for a null or empty path and 0 for an unseen pair.
 */
using System;
using System.Collections;

namespace TelraTro
{
    public class PreprocessingContext {
        private string _SourceFile;
        private string _IncludeFile;
        private string _CombinedName;
        public PreprocessingContext(string sourceFile, string includeFile) {
            _SourceFile = sourceFile;
            _IncludeFile = includeFile;
            // Equal pairs always share a hash; ("ab","c") and ("a","bc") also share one but stay
            // unequal.
            _CombinedName = _SourceFile + _IncludeFile;
        }
        public override int GetHashCode() {
            return _CombinedName.GetHashCode();
        }
        public override bool Equals(object obj) {
            PreprocessingContext context = obj as PreprocessingContext;
            if (context == null)
                return false;
            return context.SourceFile == _SourceFile && context.IncludeFile == _IncludeFile;
        }
        public string IncludeFile {
            get { return _IncludeFile; }
        }
        public string SourceFile {
            get { return _SourceFile; }
        }
    }
    public class PreprocessingContextStorage {
        /// <summary>
        /// Nothing in this class removes entries, so counts only grow.
        /// </summary>
        private static Hashtable _Contexts = new Hashtable();
        public static int CheckForCycling(string sourceFile, string includeFile) {
            if (sourceFile == null || sourceFile.Length == 0 || includeFile == null ||
                                            includeFile.Length == 0)
                return -1;
            PreprocessingContext context = new PreprocessingContext(sourceFile, includeFile);
            if (_Contexts.Contains(context))
                return (int)_Contexts[context];
            return 0;
        }
        public static void UseHeaderFile(string sourceFile, string includeFile) {
            if (sourceFile == null || sourceFile.Length == 0 || includeFile == null ||
                                            includeFile.Length == 0)
                return;
            PreprocessingContext context = new PreprocessingContext(sourceFile, includeFile);
            int useCount = 0;
            if (_Contexts.Contains(context))
                useCount = (int)_Contexts[context];
            // A first use stores 1.
            useCount++;
            _Contexts[context] = useCount;
        }
    }
}
