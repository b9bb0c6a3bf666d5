/*
 * Supplies hyperlinks for the code view. For the node in the given context, it returns a
 * SymbolLink only when a symbol is found and that symbol is not a parameter or a local variable.
 * It converts the node's span to the code view's span type.
 */
namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation {
    using DevExpress.CodeAnalysis.UI.CodeView;
    using DevExpress.CodeRush.Decompiler.Syntax;
    using DevExpress.Xpf.CodeView;
    using DevExpress.Xpf.CodeView.HyperLinks;
    using Microsoft.CodeAnalysis;

    public class SymbolLinkProvider : LinkProviderBase {
        public SymbolLinkProvider(ICodeViewModel codeViewModel) : base(codeViewModel) {
        }

        public override IHyperLink GetLink(IHyperLinkProviderContext context) {
            var node = GetActiveNode(context);
            if(node == null) {
                return null;
            }
            var symbol = GetActiveSymbolInfo(context);
            if(symbol.Symbol == null) {
                return null;
            }
            var info = symbol.Symbol;
            if (info is IParameterSymbol || info is ILocalSymbol) {
                return null;
            }

            return new SymbolLink(Model, CodeViewExt.Convert(node.Span), symbol);
        }
    }
}
