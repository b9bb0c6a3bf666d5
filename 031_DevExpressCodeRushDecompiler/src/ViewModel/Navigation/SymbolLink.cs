/*
 * Represents a clickable symbol in a code view and holds the text span, the Roslyn symbol info and
 * the view model. Its tip names the symbol's assembly and gives its display string, and a click
 * hands the link to the model through RaiseLinkExecuted.
 */
namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation {
    using System.Text;
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeAnalysis.UI.CodeView;
    using DevExpress.CodeRush.Decompiler.Syntax;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.Xpf.CodeView;
    using DevExpress.Xpf.CodeView.HyperLinks;
    using Microsoft.CodeAnalysis;

    public struct SymbolLink : IMetaDataLink, IHyperLink {
        /// <summary>
        /// The tip has two lines: the target assembly full name, then the symbol's display string.
        /// The first line is left out when there is no containing assembly.
        /// </summary>
        private string GetTipText() {
            var sb = new StringBuilder();
            var symbol = SymbolInfo.Symbol;
            var assemblyName = TargetAssemblyFullName;
            if(assemblyName != null) {
                sb.AppendLine(assemblyName);
            }
            sb.Append(symbol.ToDisplayString());
            return sb.ToString();
        }

        public SymbolLink(ICodeViewModel model, Span span, SymbolInfo info) {
            Model = model;
            Span = span;
            SymbolInfo = info;
        }

        public Span Span { get; private set; }
        public SymbolInfo SymbolInfo { get; private set; }
        public ICodeViewModel Model { get; private set; }
        public SyntaxBuilder SyntaxBuilder => Model.Content as SyntaxBuilder;
        public string Tip => GetTipText();
        public void Execute() {
            Model.RaiseLinkExecuted(this);
        }
        public IAssemblyItem Assembly => SyntaxBuilder?.Assembly;
        public string TargetAssemblyFullName {
            get {
                if(SymbolInfo.Symbol.ContainingAssembly == null) {
                    return null;
                }
                var assemblyName = SymbolInfo.Symbol.ContainingAssembly.ToDisplayString();
                // A containing assembly whose name begins with "#View" is replaced by the name
                // built from the view's own assembly. This branch requires Model.Content to be a
                // SyntaxBuilder, because otherwise Assembly is null and the call throws.
                if(assemblyName.StartsWith("#View")) {
                    return Assembly.NameBuilder.Build(Assembly.Definition);
                }
                return assemblyName;
            }
        }
        public string MetadataFullName => SymbolInfo.Symbol.GetMetadataFullName();
    }
}
