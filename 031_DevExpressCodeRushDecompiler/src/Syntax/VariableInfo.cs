/*
 * Tracks a local variable's syntax node and identifier while the variable may be renamed.
 * InitialName keeps the text from construction time and Name follows the current Identifier; both
 * are empty rather than null. Address reads the data of the "LocalVariableAddress" annotation and
 * returns -1 when that annotation is missing or its data cannot be converted to an int.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Linq;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    class VariableInfo {
        public VariableInfo(SyntaxNode node, SyntaxToken identifier) {
            Node = node;
            Identifier = identifier;
            InitialName = identifier.ValueText ?? String.Empty;
        }
        public SyntaxNode Node { get; set; }
        public SyntaxToken Identifier { get; set; }
        public string InitialName { get; }
        public string Name => Identifier.ValueText ?? String.Empty;
        public int Address {
            get {
                var annotations = Identifier.GetAnnotations("LocalVariableAddress");
                if(annotations.Count() == 0)
                    return -1;
                try {
                    return Convert.ToInt32(annotations.First().Data);
                }
                catch {
                    return -1;
                }
            }
        }
        public override string ToString() {
            return string.Format("{0}: {1} => {2}", Address, InitialName, Name);
        }
    }
}
