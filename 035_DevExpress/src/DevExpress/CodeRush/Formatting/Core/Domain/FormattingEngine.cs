namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Formatting2;
    using DevExpress.CodeAnalysis.Workspaces.Formatting;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public partial class TokenStream {
        public TokenStream(FormattingContext context, FSharpList<TokenStreamItem> items) : this(context, items, false) {
        }
        /// <summary>A stream of items; its last token and whether it spans lines are taken from them.</summary>
        public TokenStream(FormattingContext context, FSharpList<TokenStreamItem> items, bool handled) {
            this.items = items;
            this.handled = handled;
            var state = ListModule.Fold(new LongLineFormatting.MultilineSelectorFactory(context), Tuple.Create(SyntaxUtils.defaultToken, false), items);
            lastToken = state.Item1;
            isMultiline = state.Item2;
        }
    }

    public partial class FormatterVisitor {
        /// <summary>Every node is formatted from its children and the trivia between them.</summary>
        public override TokenStream DefaultVisit(SyntaxNode node) => HandleChildNodesAndTokens((CSharpSyntaxNode)node);
    }

    public static class FormattingOptionComparers {
        [Serializable]
        internal class IndentLevelGetter : FSharpFunc<SyntaxNode, int> {
            readonly IndentLevelMap map;
            internal IndentLevelGetter(IndentLevelMap map) { this.map = map; }
            public override int Invoke(SyntaxNode node) => map.getIndentLevel(node);
        }
        [Serializable]
        internal class IndentLevelSetter : FSharpFunc<int, FSharpFunc<SyntaxNode, Unit>> {
            readonly IndentLevelMap map;
            internal IndentLevelSetter(IndentLevelMap map) { this.map = map; }
            public override FSharpFunc<SyntaxNode, Unit> Invoke(int level) => FSharpFunc<SyntaxNode, Unit>.FromConverter(node => { map.setIndentLevel(level, node); return null; });
        }
        [Serializable]
        internal class TokenOptionsResolver : FSharpFunc<SyntaxToken, FSharpOption<TokenOptions>> {
            readonly FormattingContext context;
            internal TokenOptionsResolver(FormattingContext context) { this.context = context; }
            public override FSharpOption<TokenOptions> Invoke(SyntaxToken token) => context.getTokenOptions(token);
        }
        [Serializable]
        internal class FormattingOptionTokenPicker : FSharpFunc<FormattingOptionWithInfo, FSharpOption<TokenOptions>> {
            readonly FormattingContext context;
            readonly SyntaxToken token;
            internal FormattingOptionTokenPicker(FormattingContext context, SyntaxToken token) { this.context = context; this.token = token; }
            public override FSharpOption<TokenOptions> Invoke(FormattingOptionWithInfo option) => DomainHelpers.pickTokenOptions(context, token, option.option.GetTriviaProviders);
        }
        [Serializable]
        internal class SpacesOptionTokenPicker : FSharpFunc<SpacesOptionWithInfo, FSharpOption<TokenOptions>> {
            readonly FormattingContext context;
            readonly SyntaxToken token;
            internal SpacesOptionTokenPicker(FormattingContext context, SyntaxToken token) { this.context = context; this.token = token; }
            public override FSharpOption<TokenOptions> Invoke(SpacesOptionWithInfo option) => DomainHelpers.pickTokenOptions(context, token, option.option.GetTriviaProviders(token));
        }
    }

    public partial class FormattingService {
        Document IFormattingService.FormatDocument(Document doc) {
            return ((IFormattingService)this).FormatDocumentWithOptions(doc, optionsProvider.GetOptions(doc.FilePath));
        }

        /// <summary>
        /// Formats a C# document by the rules of <paramref name="options"/>: the indent levels are worked out
        /// first, then the formatter walks the tree, changing the trivia its rules ask for, and the changed
        /// trivia is applied to the document's text.
        /// </summary>
        Document IFormattingService.FormatDocumentWithOptions(Document doc, FormattingOptions options) {
            var root = doc.GetSyntaxRootAsync().Result as CSharpSyntaxNode;
            if (root == null)
                return doc;
            var tabSettings = formattingOptions.GetLanguageTabSettings(doc.Project.Language);
            var stream = new SyntaxTokenStream(root, doc.Project.Solution.Workspace.Options.GetOption(Microsoft.CodeAnalysis.Formatting.FormattingOptions.TabSize, doc.Project.Language));
            var service = getService<SyntaxNode, SyntaxNode>();
            var indentMap = new IndentLevelMap { map = new Dictionary<SyntaxNode, int>() };
            var context = new FormattingContext {
                tabSettings = tabSettings,
                syntaxTokenStream = stream,
                service = service,
                options = options,
                indentMap = indentMap,
                tokenOptionsMap = new Dictionary<SyntaxToken, FSharpOption<TokenOptions>>()
            };
            new IndentLevelVisitor { context = context, getIndent = indentMap.GetIndent, setIndent = indentMap.SetIndent }.Visit(root);
            root.Accept(new FormatterVisitor { context = context, updateChildrenSet = new HashSet<SyntaxNode>() });
            var changes = stream.ChangedTrivia.OfType<ChangedTriviaInfo>()
                .Where(t => t.Token1.RawKind != 0 && t.Token2.RawKind != 0)
                .Select(t => Formatting.toTextChange(t.Token1, t.Token2, ListModule.OfSeq(t.Trivia)));
            return doc.WithText(doc.GetTextAsync().Result.WithChanges(changes));
        }
    }
}

namespace App.Formatting2 {
    using System;
    using DevExpress.CodeAnalysis.Workspaces.Formatting;
    using DevExpress.CodeRush.Formatting.Core;
    using Microsoft.CodeAnalysis;
    using Microsoft.FSharp.Core;

    internal static partial class SyntaxFallbacks {
        /// <summary>Formats the active document and applies the result to its workspace.</summary>
        [Serializable]
        internal class ce : FSharpFunc<ILanguageTabSettings, FSharpOption<bool>> {
            readonly FormattingService @this;
            readonly Document document;
            internal ce(FormattingService @this, Document document) { this.@this = @this; this.document = document; }
            public override FSharpOption<bool> Invoke(ILanguageTabSettings tabSettings) {
                var formatted = ((IFormattingService)@this).FormatDocument(document);
                return FSharpOption<bool>.Some(document.Project.Solution.Workspace.TryApplyChanges(formatted.Project.Solution));
            }
        }
    }
}
