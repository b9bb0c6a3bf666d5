namespace App.Formatting2 {
    using DevExpress.CodeRush.Formatting.Core;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp.Syntax;

    // The constructors of the F# closures of LongLineFormatting and SyntaxFallbacks: each takes the values it captures.
    static partial class LongLineFormatting {
        internal partial class FullStringAccumulator {
            internal FullStringAccumulator(TokenStream @this) { this.@this = @this; }
        }
        internal partial class RecursiveVisitAction {
            internal RecursiveVisitAction(RecursiveVisitor @this) { this.@this = @this; }
        }
        internal partial class InvocationIndentSelector {
            internal InvocationIndentSelector(IndentLevelVisitor @this, MemberAccessExpressionSyntax memberAccess) { this.@this = @this; this.memberAccess = memberAccess; }
        }
        internal partial class MemberAccessIndentSelector {
            internal MemberAccessIndentSelector(IndentLevelVisitor @this) { this.@this = @this; }
        }
        internal partial class TokenIndentGetter {
            internal TokenIndentGetter(IndentLevelVisitor @this) { this.@this = @this; }
        }
        internal partial class ChildIndentAdjuster {
            internal ChildIndentAdjuster(IndentLevelVisitor @this, SyntaxNode node, int delta) { this.@this = @this; this.node = node; this.delta = delta; }
        }
        internal partial class TokenTriviaAccumulator {
            internal TokenTriviaAccumulator(FormatterVisitor @this, ISyntaxTokenStream tokenStream) { this.@this = @this; this.tokenStream = tokenStream; }
        }
        internal partial class UpdateChildrenCollector<TMargin> {
            internal UpdateChildrenCollector(FormatterVisitor @this) { this.@this = @this; }
        }
        internal partial class NodeOrTokenStreamFolder {
            internal NodeOrTokenStreamFolder(FormatterVisitor @this) { this.@this = @this; }
        }
    }
    internal static partial class SyntaxFallbacks {
        internal partial class TabSettingsLookup {
            internal TabSettingsLookup(FormattingService @this) { this.@this = @this; }
        }
        internal partial class LanguageTabSettingsProvider {
            internal LanguageTabSettingsProvider(FormattingService @this) { this.@this = @this; }
        }
        internal partial class ActiveProjectResolver<TNode, TIdentifierNode> {
            internal ActiveProjectResolver(FormattingService @this) { this.@this = @this; }
        }
    }
}
