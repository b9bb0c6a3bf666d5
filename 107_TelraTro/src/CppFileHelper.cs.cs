/*
 * Chooses where C++ source text is read from. It reads the file on disk with the system default
 * encoding, or the open editor buffer when that document has unsaved edits, so callers see the
 * text as it is currently being edited.
 */
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;

namespace TelraTro {
    public sealed class CppFileHelper {
        private CppFileHelper() {
        }
        public static ISourceReader GetDefaultSourceReader(string path) {
            return new SourceStringReader(path, Encoding.Default);
        }
        public static bool IsModifiedDocument(string path) {
            if(CodeRush.Documents == null)
                return false;
            TextDocument document = CodeRush.Documents.GetTextDocument(path);
            if (document == null)
                return false;
            // An unsaved document still counts as unmodified while its parse state is Parsing or
            // NoParse.
            return (!document.Saved && (document.ParseState != DocumentParseState.Parsing 
                   && document.ParseState != DocumentParseState.NoParse));
        }
        public static ISourceReader GetSourceReader(string path) {
            if(CodeRush.Documents == null)
                return CppFileHelper.GetDefaultSourceReader(path);
            TextDocument document = CodeRush.Documents.GetTextDocument(path);
            if (document == null)
                return CppFileHelper.GetDefaultSourceReader(path);
            if(document.Saved)
                return CppFileHelper.GetDefaultSourceReader(path);
            // Only an open, unsaved document reaches this line, and its own reader supplies the
            // buffer text.
            return document.GetSourceReader();
        }
    }
}
