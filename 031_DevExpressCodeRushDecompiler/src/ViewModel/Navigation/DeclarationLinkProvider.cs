/*
 * Offers hyperlinks on the names of declarations in generated code. DeclarationLinkProvider takes
 * the node under the pointer and the symbol it declares, rejects parameters, locals and positions
 * outside the declaration's identifier, and returns a DeclarationLink covering that identifier.
 * The link's tip shows the viewed assembly's full name above the symbol's display string, and
 * executing it raises the model's link-executed notification.
 */
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.HyperLinks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Linq;
using System.Text;
using DxSpan = DevExpress.Xpf.CodeView.Span;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation
{
    struct DeclarationLink : IMetaDataLink
    {
        /// <summary>
        /// Builds two lines: the assembly full name, then the symbol text in Roslyn's default
        /// display format, which a null format selects.
        /// </summary>
        string GetTipText()
        {
            var sb = new StringBuilder();
            sb.AppendLine(TargetAssemblyFullName);
            sb.Append(Symbol.ToDisplayString(null));
            return sb.ToString();
        }
        public DeclarationLink(ICodeViewModel model, DxSpan span, ISymbol symbol)
        {
            Span = span;
            Symbol = symbol;
            Model = model;
        }

        public DxSpan Span { get; private set; }
        public ISymbol Symbol { get; private set; }
        public ICodeViewModel Model { get; private set; }
        public SyntaxBuilder SyntaxBuilder { get { return Model.Content as SyntaxBuilder; } }
        public string Tip { get { return GetTipText(); } }
        public IAssemblyItem Assembly { get { return SyntaxBuilder?.Assembly; } }

        /// <summary>
        /// Formats the definition of the assembly behind the view's syntax builder as a full
        /// assembly-reference name, so the target is the assembly being viewed.
        /// </summary>
        public string TargetAssemblyFullName
        {
            get { return Assembly.NameBuilder.Build(Assembly.Definition, Metadata.DisplayText.DisplayTextOptions.FullNameAssemblyRef); }
        }
        public string MetadataFullName
        {
            get { return Symbol.GetMetadataFullName(); }
        }

        public void Execute()
        {
            Model.RaiseLinkExecuted(this);
        }
    }
    class DeclarationLinkProvider : LinkProviderBase
    {
        public DeclarationLinkProvider(ICodeViewModel model) : base(model) { }
        public override IHyperLink GetLink(IHyperLinkProviderContext context)
        {
            var activeNode = GetActiveNode(context);
            if(activeNode == null)
                return null;
            var symbol = GetActiveDeclaredSymbol(context);
            if(symbol == null)
                return null;
            // Parameter and local declarations get no link.
            if(symbol is IParameterSymbol || symbol is ILocalSymbol)
                return null;
            var identifierToken = SyntaxBuilder.ExtractIdentifier(activeNode);
            // The pointer must lie on the identifier token itself, not elsewhere in the
            // declaration such as a method's return type or body.
            if(!identifierToken.Span.Contains(context.Position))
                return null;
            return new DeclarationLink(Model, identifierToken.Span.Convert(), symbol);
        }
    }
}
