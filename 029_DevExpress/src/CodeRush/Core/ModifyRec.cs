/*
 * Records a modified code line as a Modify change and also keeps a character-level diff between
 * the old and new text. Each constructor passes both lines and both texts to the base record. The
 * diff is built by splitting each text into one-character strings and handing both arrays to
 * CodeComparer.
 */
using System.Xml.Serialization;

namespace DevExpress.CodeRush.Core {
    public class ModifyRec : ChangeRec {
        CodeChangeCollection _SymbolChanges;
        public ModifyRec(int modifiedLine, int sourceLine, string modifiedCode, string sourceCode) : base(CodeChangeKind.Modify, modifiedLine, sourceLine, modifiedCode, sourceCode) {
            _SymbolChanges = GetSymbolChanges(sourceCode, modifiedCode);
        }
        /// <summary>
        /// A caller may pass symbol changes it has already computed; only a null collection makes
        /// this constructor diff the texts itself.
        /// </summary>
        public ModifyRec(int modifiedLine, int sourceLine, string modifiedCode, string sourceCode, CodeChangeCollection symbolChanges) : base(CodeChangeKind.Modify, modifiedLine, sourceLine, modifiedCode, sourceCode) {
            if (symbolChanges == null) {
                _SymbolChanges = GetSymbolChanges(sourceCode, modifiedCode);
                return;
            }
            _SymbolChanges = symbolChanges;
        }
        /// <summary>
        /// A null or empty text yields an empty array, so the comparer still gets two arrays; "ab"
        /// gives { "a", "b" }.
        /// </summary>
        string[] GetSymbols(string text) {
            if (CodeRush.StrUtil.IsNullOrEmpty(text)) {
                return new string[] {};
            }
            int count = text.Length;
            string[] listSymbols = new string[count];
            for (int iSymbol = 0; iSymbol < count; iSymbol++)
                listSymbols[iSymbol] = text[iSymbol].ToString();
            return listSymbols;
        }
        /// <summary>
        /// The source text is passed first as the deleted side and the modified text second as the
        /// added side; swapping them would reverse the direction of every reported change.
        /// </summary>
        CodeChangeCollection GetSymbolChanges(string del, string add) {
            string[] listDelSymbols = GetSymbols(del);
            string[] listAddSymbols = GetSymbols(add);
            CodeComparer codeComparer = new CodeComparer();
            return codeComparer.GetChanges(listDelSymbols, listAddSymbols);
        }
        public CodeChangeCollection SymbolChanges { get { return _SymbolChanges; } }
    }
}
