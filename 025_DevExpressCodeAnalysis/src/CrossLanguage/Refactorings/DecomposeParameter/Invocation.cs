/*
 * Pairs a method symbol with its syntax, document and semantic model. Invocation stands for a call
 * site, and Declaration for a method declaration plus an Entries list of arguments and expressions
 * found for it. Context reads these lists to derive the replacement parameters.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis.Refactorings;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

using DevExpress.CodeAnalysis;
using System.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    [DebuggerDisplay("{Syntax}")]
    abstract class MethodEntry {
        public MethodEntry(IMethodSymbol symbol, SyntaxNode syntax, Document document, SemanticModel semantic) {
            Symbol = symbol;
            Syntax = syntax;
            Document = document;
            Semantic = semantic;
        }
        public IMethodSymbol Symbol { get; }
        public SyntaxNode Syntax { get; }
        public Document Document { get; }
        public SemanticModel Semantic { get; }
    }
    class Invocation : MethodEntry {
        public Invocation(IMethodSymbol symbol, SyntaxNode syntax, Document document, SemanticModel semantic) : base(symbol, syntax, document, semantic) { }
    }
    class Declaration : MethodEntry {
        /// <summary>
        /// Starts empty and is filled by other code; Context reads only its Expression items.
        /// </summary>
        public List<Entry> Entries { get; } = new List<Entry>();
        public Declaration(IMethodSymbol symbol, SyntaxNode syntax, Document document, SemanticModel semantic) : base(symbol, syntax, document, semantic) { }
        public bool IsEventHandler() {
            // Throws if the declaration's language has no helper, since ForKnownLanguage then
            // returns null.
            return DecomposeParameterHelper.ForKnownLanguage(Syntax.Language).IsEventHandler(Semantic, Syntax);
        }
    }
}
