namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Linq;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    // The formatter's F# helper modules.

    /// <summary>The F# `nullable { }` builder: a null value ends the chain with no value.</summary>
    public static class Utils {
        public static NullableBuilder nullable { get; } = new NullableBuilder();
        public sealed class NullableBuilder {
            public FSharpOption<U> Bind<T, U>(T value, FSharpFunc<T, FSharpOption<U>> binder) where T : class {
                return value == null ? null : binder.Invoke(value);
            }
        }
    }

    public static class SyntaxUtils {
        /// <summary>The token of no kind that stands before the first and after the last token of a file.</summary>
        public static SyntaxToken defaultToken => default(SyntaxToken);
        public static SyntaxTrivia endOfLine => SyntaxFactory.CarriageReturnLineFeed;

        public static T castIfKind<T>(SyntaxKind kind, SyntaxNode node) where T : SyntaxNode {
            return node != null && node.IsKind(kind) ? node as T : null;
        }
        public static bool isComment(SyntaxTrivia trivia) {
            switch (trivia.Kind()) {
                case SyntaxKind.SingleLineCommentTrivia:
                case SyntaxKind.MultiLineCommentTrivia:
                case SyntaxKind.SingleLineDocumentationCommentTrivia:
                case SyntaxKind.MultiLineDocumentationCommentTrivia:
                    return true;
                default:
                    return false;
            }
        }
        public static bool isDirective(SyntaxTrivia trivia) => trivia.IsDirective;
        public static SyntaxTrivia singleComment(string text) => SyntaxFactory.Comment(text);
        public static SyntaxTrivia multiComment(string text) => SyntaxFactory.Comment(text);

        /// <summary>A directive without the line break that ends it (the user's layout brings its own).</summary>
        public static SyntaxTrivia removeDirectiveLastEol(SyntaxTrivia directive) {
            var structure = (StructuredTriviaSyntax)directive.GetStructure();
            var last = structure.GetLastToken(includeZeroWidth: true, includeSkipped: true, includeDirectives: true);
            var trailing = last.TrailingTrivia;
            if (trailing.Count == 0 || !trailing.Last().IsKind(SyntaxKind.EndOfLineTrivia))
                return directive;
            var trimmed = structure.ReplaceToken(last, last.WithTrailingTrivia(trailing.RemoveAt(trailing.Count - 1)));
            return SyntaxFactory.Trivia(trimmed);
        }

        /// <summary>The outermost expression of the chain of expressions of the same type around <paramref name="node"/>.</summary>
        public static SyntaxNode getTopExpression<T>(T node) where T : SyntaxNode {
            SyntaxNode top = node;
            while (top.Parent is T)
                top = top.Parent;
            return top;
        }
        /// <summary>The outermost call of a chain of calls (a().b().c()) that <paramref name="memberAccess"/> is part of.</summary>
        public static SyntaxNode getTopInvocationExpr(MemberAccessExpressionSyntax memberAccess) {
            SyntaxNode top = memberAccess;
            while (top.Parent is InvocationExpressionSyntax || top.Parent is MemberAccessExpressionSyntax)
                top = top.Parent;
            return top;
        }
        /// <summary>Whether an assignment is a statement of its own (a = b;), which no rule wraps.</summary>
        public static bool isAssignmentExprStmt(AssignmentExpressionSyntax assignment) => assignment.Parent is ExpressionStatementSyntax;

        static FSharpOption<SyntaxToken> firstTokenOf(SyntaxNode node) => node == null ? null : FSharpOption<SyntaxToken>.Some(node.GetFirstToken());

        public static FSharpOption<SyntaxToken> getParentStmtStartColumn(SyntaxToken token) {
            return firstTokenOf(token.Parent?.AncestorsAndSelf().FirstOrDefault(n => n is StatementSyntax || n is MemberDeclarationSyntax));
        }
        public static FSharpOption<SyntaxToken> getParentDeclStartColumn(SyntaxToken token, FSharpFunc<SyntaxNode, bool> isLocalFunction) {
            return firstTokenOf(token.Parent?.AncestorsAndSelf().FirstOrDefault(n => n is MemberDeclarationSyntax || n is LocalDeclarationStatementSyntax || isLocalFunction.Invoke(n)));
        }
        public static FSharpOption<SyntaxToken> getParentDeclIdentifier(SyntaxToken token, FSharpFunc<SyntaxNode, bool> isLocalFunction, FSharpFunc<SyntaxNode, SyntaxToken> getLocalFunctionIdentifier) {
            foreach (var node in token.Parent?.AncestorsAndSelf() ?? Enumerable.Empty<SyntaxNode>()) {
                if (isLocalFunction.Invoke(node))
                    return FSharpOption<SyntaxToken>.Some(getLocalFunctionIdentifier.Invoke(node));
                switch (node) {
                    case VariableDeclaratorSyntax v: return FSharpOption<SyntaxToken>.Some(v.Identifier);
                    case MethodDeclarationSyntax m: return FSharpOption<SyntaxToken>.Some(m.Identifier);
                    case PropertyDeclarationSyntax p: return FSharpOption<SyntaxToken>.Some(p.Identifier);
                    case ConstructorDeclarationSyntax c: return FSharpOption<SyntaxToken>.Some(c.Identifier);
                    case BaseTypeDeclarationSyntax t: return FSharpOption<SyntaxToken>.Some(t.Identifier);
                }
            }
            return null;
        }
        public static FSharpOption<SyntaxToken> getParentListFirstItemStartColumn(SyntaxToken token) {
            foreach (var node in token.Parent?.AncestorsAndSelf() ?? Enumerable.Empty<SyntaxNode>()) {
                switch (node) {
                    case BaseArgumentListSyntax a when a.Arguments.Count > 0: return firstTokenOf(a.Arguments[0]);
                    case BaseParameterListSyntax p when p.Parameters.Count > 0: return firstTokenOf(p.Parameters[0]);
                    case InitializerExpressionSyntax i when i.Expressions.Count > 0: return firstTokenOf(i.Expressions[0]);
                }
            }
            return null;
        }
        public static FSharpOption<SyntaxToken> getParentBlockStartColumn(SyntaxToken token) {
            return firstTokenOf(token.Parent?.AncestorsAndSelf().OfType<BlockSyntax>().FirstOrDefault());
        }
        public static FSharpOption<SyntaxToken> getParentExpressionStartColumn(SyntaxToken token) {
            return firstTokenOf(token.Parent?.AncestorsAndSelf().TakeWhile(n => n is ExpressionSyntax || n is ArgumentSyntax || n is ArgumentListSyntax || n is InitializerExpressionSyntax).LastOrDefault());
        }
    }

    public static partial class DomainHelpers {
        public static BasedOnKind Exp => BasedOnKind.Exp;
        public static BasedOnKind Stmt => BasedOnKind.Stmt;
        public static BasedOnKind Decl => BasedOnKind.Decl;
        public static BasedOnKind DeclName => BasedOnKind.DeclName;
        public static BasedOnKind FirstItem => BasedOnKind.FirstItem;

        public static OptimizedClosures.FSharpFunc<int, SyntaxToken, FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>>, FSharpOption<Tuple<bool, SyntaxNode>>> satisfyCollectionToken<T1, T2>() where T1 : SyntaxNode where T2 : SyntaxNode {
            return new CollectionTokenKindClosure<T1, T2>(new NodeIdentityFunc());
        }
        public static OptimizedClosures.FSharpFunc<int, SyntaxToken, FSharpFunc<T1, SeparatedSyntaxList<T2>>, FSharpOption<Tuple<bool, SyntaxNode>>> satisfyCollectionSeparator<T1, T2>() where T1 : SyntaxNode where T2 : SyntaxNode {
            return new CollectionSeparatorKindClosure<T1, T2>(new NodeIdentity());
        }
        internal partial class NodeIdentityFunc {
            public override SyntaxNode Invoke(SyntaxNode node) => node;
        }
        internal partial class NodeIdentity {
            public override SyntaxNode Invoke(SyntaxNode node) => node;
        }
        internal partial class CollectionTokenKindClosure<T1, T2> {
            public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(int tolerance, SyntaxToken token, FSharpFunc<T1, Tuple<SyntaxToken, SeparatedSyntaxList<T2>>> getCollectionInfo) {
                return satisfyCollectionTokenAndKind(castCollectionIfKind, tolerance, token, getCollectionInfo);
            }
        }
        internal partial class CollectionSeparatorKindClosure<T1, T2> {
            public override FSharpOption<Tuple<bool, SyntaxNode>> Invoke(int tolerance, SyntaxToken token, FSharpFunc<T1, SeparatedSyntaxList<T2>> getCollectionInfo) {
                return satisfyCollectionSeparatorAndKind(castCollectionIfKind, tolerance, token, getCollectionInfo);
            }
        }

        public static bool hasWrapIfLong(FSharpOption<TokenOptions> options) => options != null && options.Value.WrapIfLong;

        /// <summary>
        /// Whether a token's rule breaks the line: a WrapIfLong rule asks <paramref name="isLongOrMultiline"/>
        /// about the node it belongs to; other rules never depend on the length.
        /// </summary>
        public static bool getIsLongOrMultiline<TMargin>(FSharpFunc<SyntaxNode, FSharpFunc<TMargin, bool>> isLongOrMultiline, TMargin rightMargin, FSharpOption<TokenOptions> options) {
            if (!hasWrapIfLong(options))
                return false;
            return FSharpFunc<SyntaxNode, TMargin>.InvokeFast(isLongOrMultiline, options.Value.Node, rightMargin);
        }

        /// <summary>The trivia a token's rule asks for before the token (Item1) and after it (Item2).</summary>
        public static Tuple<FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>, FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>> getTokenUserTrivia<TMargin>(FSharpFunc<SyntaxNode, FSharpFunc<TMargin, bool>> isLongOrMultiline, TMargin rightMargin, SyntaxToken token, FSharpOption<TokenOptions> options) {
            var empty = FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Empty;
            if (options == null)
                return Tuple.Create(empty, empty);
            var trivia = options.Value.GetTrivia.Invoke(getIsLongOrMultiline(isLongOrMultiline, rightMargin, options));
            return Tuple.Create(FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Cons(Tuple.Create(trivia.Item1, token), empty),
                FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Cons(Tuple.Create(trivia.Item2, token), empty));
        }

        /// <summary>The rule of <paramref name="providers"/> that <paramref name="token"/> satisfies, if any.</summary>
        internal static FSharpOption<TokenOptions> pickTokenOptions(FormattingContext context, SyntaxToken token, FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> providers) {
            foreach (var provider in providers) {
                if (token.Kind() != toSyntaxKind(provider.Item1))
                    continue;
                var match = satisfyTokenContext(token, provider.Item1, context.service.Item1, context.service.Item2);
                if (match.Item1)
                    return FSharpOption<TokenOptions>.Some(new TokenOptions(provider.Item1, match.Item2, provider.Item2, provider.Item3, provider.Item4));
            }
            return null;
        }
    }

    public static partial class FormattingDomainHelpers {
        /// <summary>Ignore asks for nothing (the existing spaces stay), NoSpace for none, Space for one.</summary>
        public static FSharpList<UserTrivia> getSpaces(SpacesKind kind) {
            switch (kind.Tag) {
                case 0: return FSharpList<UserTrivia>.Empty;
                case 1: return FSharpList<UserTrivia>.Cons(UserTrivia.NewWhitespace(0), FSharpList<UserTrivia>.Empty);
                default: return FSharpList<UserTrivia>.Cons(DomainHelpers.WS, FSharpList<UserTrivia>.Empty);
            }
        }
        /// <summary>A line break, then the indent of the alignment.</summary>
        public static FSharpList<UserTrivia> getWrap(AlignKind kind, int indent) {
            return FSharpList<UserTrivia>.Cons(UserTrivia.EndOfLine, FSharpList<UserTrivia>.Cons(toUserTrivia(kind, indent), FSharpList<UserTrivia>.Empty));
        }
    }

    public static partial class FormattingTrivia {
        /// <summary>
        /// One request for the gap between two tokens out of the first token's trailing and the second's leading
        /// requests: a request that breaks the line wins, else the first that asks for anything.
        /// </summary>
        internal static FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> mergeUserTrivia(FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> trailing1, FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> leading2) {
            var requests = trailing1.Concat(leading2).Where(r => !r.Item1.IsEmpty).ToList();
            var chosen = requests.FirstOrDefault(r => r.Item1.Any(u => u.Tag == 1)) ?? requests.FirstOrDefault();
            return chosen == null ? FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Empty : FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Cons(chosen, FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>.Empty);
        }

        /// <summary>The existing trivia of a gap merged with the requested: comments and directives stay, the rest is replaced.</summary>
        internal static FSharpList<SyntaxTrivia> mergeTrivia(FSharpList<SyntaxTrivia> exists, FSharpList<SyntaxTrivia> users, FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd) {
            return MatchTriviaRules(userInd, exists, users, FSharpList<SyntaxTrivia>.Empty);
        }

        /// <summary>
        /// Ends the rules: what is left of the existing trivia (whitespace and line breaks) gives way to the
        /// requested; after a kept comment that ends its line, the requested line break is not repeated.
        /// </summary>
        internal static FSharpList<SyntaxTrivia> ng(FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd, FSharpList<SyntaxTrivia> exists, FSharpList<SyntaxTrivia> users, FSharpList<SyntaxTrivia> state) {
            var requested = users;
            if (!state.IsEmpty && state.Head.IsKind(SyntaxKind.EndOfLineTrivia) && !requested.IsEmpty && requested.Head.IsKind(SyntaxKind.EndOfLineTrivia))
                requested = requested.Tail;
            return ListModule.Append(ListModule.Reverse(state), requested);
        }

        internal partial class IndentTriviaSelector {
            public override FSharpOption<SyntaxTrivia> Invoke(UserTrivia userTrivia) {
                return FSharpOption<SyntaxTrivia>.Some(toTrivia(context, token, userTrivia));
            }
        }
    }
}
