/*
 * Builds nested lists of token-stream items from a C# syntax tree and rewrites the line-length
 * tests attached to them, using F# function objects that the formatter visitors pass to list folds
 * and maps. NodeOrTokenStreamFolder walks a node's children. It pairs each child with the last
 * token of the item before it, records the trivia between them and recurses into child nodes
 * through the visitor; TokenTriviaAccumulator builds the same kind of list from token indexes. The
 * mappers replace each trivia item's long-line predicate with one tied to a parent node and
 * stream. The selectors and collectors read items back as tokens, columns, strings, trivia lists
 * or multiline flags, and the indent helpers read per-token indent options and raise child
 * indents. Shared state lives on the visitor: its context, token stream and updateChildrenSet.
 */
namespace App.Formatting2
{
    using System;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using DevExpress.CodeRush.Formatting.Core;
    using System.Collections.Generic;
static partial class LongLineFormatting
{
    /// <summary>
    /// Returns true when either token's options carry the wrap-if-long flag. The first token is
    /// checked first, so the second token's options are only read when the first lacks the flag.
    /// </summary>
    internal static bool ShouldWrapIfLong(FSharpOption<TokenOptions> token2Options, FSharpOption<TokenOptions> token1Options, Unit unitVar0)
    {
        if (DomainHelpers.hasWrapIfLong(token1Options))
        {
            return true;
        }

        return DomainHelpers.hasWrapIfLong(token2Options);
    }

    /// <summary>
    /// Answers the long-line question only for the parent node itself. Any other node gets false,
    /// even when the parent stream is long. Nodes are matched with F# generic equality.
    /// </summary>
    internal static bool IsParentLong(TokenStream parentStream, SyntaxNode parentNode, FormattingContext context, SyntaxNode node, int margin, Unit unitVar0)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<SyntaxNode>(parentNode, node))
        {
            return parentStream.IsLong(context, margin);
        }

        return false;
    }

    /// <summary>
    /// Looks up the options of both tokens and asks FormattingTrivia for the trivia that should sit
    /// between them, passing a predicate that always answers false. The change is recorded in the
    /// token stream under token1 only when the returned flag is set. The middle element of the
    /// result is not read here.
    /// </summary>
    internal static void ApplyTriviaChanges(FormattingContext context, SyntaxToken token1, SyntaxToken token2)
    {
        FSharpOption<TokenOptions> token3Options = context.GetTokenOptions.Invoke(token1);
        FSharpOption<TokenOptions> token4Options = context.GetTokenOptions.Invoke(token2);
        var changesResult = FormattingTrivia.getChanges(context, token1, token2, token3Options, token4Options, new NeverMatchPredicate());
        var changed = changesResult.Item1;
        var ys = changesResult.Item3;
        if (changed)
        {
            // The new trivia list and both tokens travel together in ChangedTriviaInfo, so the
            // stream can later place the trivia between exactly this pair.
            var tokenStream = context.syntaxTokenStream;
            var addedTrivia = SyntaxFactory.TriviaList(ys);
            var i1 = new ChangedTriviaInfo(tokenStream, token1, token2, addedTrivia);
            tokenStream.ChangeTrivia(token1, i1);
        }

        return;
    }

    /// <summary>
    /// The returned predicate records every node it is asked about in the visitor's
    /// updateChildrenSet and always answers false. That lets a caller learn which nodes were
    /// consulted without treating any of them as long.
    /// </summary>
    internal static FSharpFunc<SyntaxNode, FSharpFunc<TMargin, bool>> CreateNodeMarginPredicate<TMargin>(FormatterVisitor @this)
    {
        return new UpdateChildrenCollector<TMargin>(@this);
    }

    /// <summary>
    /// Both tokens' options are checked against the configured right margin using the recording
    /// predicate. Any node the helper passes to that predicate ends up in updateChildrenSet. The
    /// two results are held in locals and not returned.
    /// </summary>
    internal static void EvaluateLongOrMultiline(FormatterVisitor @this, FSharpOption<TokenOptions> token1Options, FSharpOption<TokenOptions> token2Options)
    {
        var maxLineLength2 = @this.context.options.rightMargin;
        var token1IsLongOrMultiline = DomainHelpers.getIsLongOrMultiline(CreateNodeMarginPredicate<int>(@this), maxLineLength2, token1Options);
        var token2IsLongOrMultiline = DomainHelpers.getIsLongOrMultiline(CreateNodeMarginPredicate<int>(@this), maxLineLength2, token2Options);
        return;
    }
/// <summary>
/// Maps one stream item to a pair of (last token seen, multiline so far). The captured
/// forceMultiline is ORed into every answer, so once a true flag is passed in it stays true.
/// </summary>
[System.Serializable]
internal class TokenMultilineSelector : FSharpFunc<TokenStreamItem, Tuple<SyntaxToken, bool>>
{
    public FormattingContext context;
    public SyntaxToken lastToken;
    public bool forceMultiline;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal TokenMultilineSelector(FormattingContext context, SyntaxToken lastToken, bool forceMultiline)
    {
        this.context = context;
        this.lastToken = lastToken;
        this.forceMultiline = forceMultiline;
    }

    public override Tuple<SyntaxToken, bool> Invoke(TokenStreamItem item)
    {
        TriviaData x;
        switch (item.Tag)
        {
            // Trivia items carry no token of their own, so these cases fall through to the shared
            // return below, which reuses the captured lastToken.
            case 1:
                x = ((TokenStreamItem.TriviaItem)item).item;
                break;
            case 2:
                x = ((TokenStreamItem.HandledTriviaItem)item).item;
                break;
            // For a nested stream, the pair is its last token and whether the stream spans more
            // than one line.
            case 3:
                {
                    var it = (TokenStreamItem.StreamItem)item;
                    var s = it.item;
                    var lt2 = s.GetLastToken();
                    return new Tuple<SyntaxToken, bool>(lt2, forceMultiline || s.IsMultiLine());
                }

            // Any other tag is treated as a plain token: the token itself plus whether its content
            // spans lines, according to the token stream.
            default:
                {
                    var id = (TokenStreamItem.TokenItem)item;
                    var t = id.item;
                    var info = context.syntaxTokenStream.GetTokenContentInfo(t);
                    return new Tuple<SyntaxToken, bool>(t, forceMultiline || info.IsMultiLine);
                }
        }

        // Trivia counts as multiline when its recorded trivia info contains a line break. For
        // example, with forceMultiline false, a trivia item whose info has a line break yields
        // (lastToken, true).
        return new Tuple<SyntaxToken, bool>(lastToken, forceMultiline || x.tokenStream.GetTriviaInfo(x.triviaInfoIdx).ContainsLineBreaks);
    }
}

    /// <summary>
    /// Curried form of TokenMultilineSelector: given the running (last token, multiline) pair, it
    /// returns a selector for the next item. This suits a fold whose state is that pair.
    /// </summary>
    [System.Serializable]
    internal class MultilineSelectorFactory : FSharpFunc<Tuple<SyntaxToken, bool>, FSharpFunc<TokenStreamItem, Tuple<SyntaxToken, bool>>>
    {
        public FormattingContext context;
        [System.Diagnostics.DebuggerNonUserCode()]
        internal MultilineSelectorFactory(FormattingContext context)
        {
            this.context = context;
        }

        public override FSharpFunc<TokenStreamItem, Tuple<SyntaxToken, bool>> Invoke(Tuple<SyntaxToken, bool> tupledArg)
        {
            var lastToken = tupledArg.Item1;
            var forceMultiline = tupledArg.Item2;
            return new TokenMultilineSelector(context, lastToken, forceMultiline);
        }
    }

/// <summary>
/// Flattens one stream item into the trivia data it holds. Either trivia kind gives a one-element
/// list, a nested stream gives all of its trivia data, and a plain token gives an empty list.
/// </summary>
[System.Serializable]
internal class TriviaDataCollector : FSharpFunc<TokenStreamItem, FSharpList<TriviaData>>
{
    [System.Diagnostics.DebuggerNonUserCode()]
    internal TriviaDataCollector()
    {
    }

    public override FSharpList<TriviaData> Invoke(TokenStreamItem item)
    {
        switch (item.Tag)
        {
            case 1:
                {
                    var t = ((TokenStreamItem.TriviaItem)item).item;
                    return FSharpList<TriviaData>.Cons(t, FSharpList<TriviaData>.Empty);
                }

            case 2:
                {
                    var t = ((TokenStreamItem.HandledTriviaItem)item).item;
                    return FSharpList<TriviaData>.Cons(t, FSharpList<TriviaData>.Empty);
                }

            case 3:
                {
                    var td = (TokenStreamItem.StreamItem)item;
                    return td.item.GetAllTriviaData();
                }

            default:
                return FSharpList<TriviaData>.Empty;
        }
    }
}

/// <summary>
/// Returns the item's first token as an option, so the F# result can be None when the item has no
/// token.
/// </summary>
[System.Serializable]
internal class FirstTokenSelector : FSharpFunc<TokenStreamItem, FSharpOption<SyntaxToken>>
{
    [System.Diagnostics.DebuggerNonUserCode()]
    internal FirstTokenSelector()
    {
    }

    public override FSharpOption<SyntaxToken> Invoke(TokenStreamItem item)
    {
        return item.GetFirstToken();
    }
}

    [System.Serializable]
    internal partial class FullStringAccumulator : OptimizedClosures.FSharpFunc<string, TokenStreamItem, string>
    {
        public TokenStream @this;
        public override string Invoke(string acc, TokenStreamItem elem)
        {
            return acc + @this.toFullString(elem);
        }
    }

    /// <summary>
    /// Reads the column that the token currently occupies in the shared token stream, so the answer
    /// reflects edits already made to that stream.
    /// </summary>
    [System.Serializable]
    internal class TokenColumnGetter : FSharpFunc<SyntaxToken, int>
    {
        public FormattingContext context;
        [System.Diagnostics.DebuggerNonUserCode()]
        internal TokenColumnGetter(FormattingContext context)
        {
            this.context = context;
        }

        public override int Invoke(SyntaxToken arg00)
        {
            return context.syntaxTokenStream.GetCurrentColumn(arg00);
        }
    }

/// <summary>
/// Long-line predicate installed by TriviaItemLongMapper. A multiline parent stream makes every
/// node count as long, whatever node or margin is asked about. Otherwise only the parent node
/// itself can be long, and only when its stream exceeds the margin.
/// </summary>
[System.Serializable]
internal class LongNodeMarginPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
{
    public FormattingContext context;
    public SyntaxNode parentNode;
    public TokenStream parentStream;
            [System.Diagnostics.DebuggerNonUserCode()]
    internal LongNodeMarginPredicate(FormattingContext context, SyntaxNode parentNode, TokenStream parentStream)
    {
        this.context = context;
        this.parentNode = parentNode;
        this.parentStream = parentStream;
    }

    public override bool Invoke(SyntaxNode node, int margin)
    {
        if (parentStream.isMultiline)
        {
            return true;
        }

        return IsParentLong(parentStream, parentNode, context, node, margin, null);
    }
}

/// <summary>
/// Rebuilds plain trivia items so that their long-line test refers to the parent stream. All other
/// items, including handled trivia, are returned unchanged. The rebuilt item stays an unhandled
/// TriviaItem.
/// </summary>
[System.Serializable]
internal class TriviaItemLongMapper : FSharpFunc<TokenStreamItem, TokenStreamItem>
{
    public FormattingContext context;
    public SyntaxNode parentNode;
    public TokenStream parentStream;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal TriviaItemLongMapper(FormattingContext context, SyntaxNode parentNode, TokenStream parentStream)
    {
        this.context = context;
        this.parentNode = parentNode;
        this.parentStream = parentStream;
    }

    public override TokenStreamItem Invoke(TokenStreamItem item)
    {
        switch (item.Tag)
        {
            case 1:
                break;
            default:
                return item;
        }

        var data = ((TokenStreamItem.TriviaItem)item).item;
        FSharpFunc<SyntaxNode, FSharpFunc<int, bool>> fFunc = new LongNodeMarginPredicate(context, parentNode, parentStream);
        return TokenStreamItem.NewTriviaItem(new TriviaData(context, data.token1, data.token2, fFunc, false));
    }
}

    /// <summary>
    /// Ignores its arguments and returns the isLong value of the trivia data it captured.
    /// ItemLongMapper uses it so that a rebuilt handled item keeps the earlier item's answer.
    /// </summary>
    [System.Serializable]
    internal class TriviaIsLongPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
    {
        public TriviaData data;
        [System.Diagnostics.DebuggerNonUserCode()]
        internal TriviaIsLongPredicate(TriviaData data)
        {
            this.data = data;
        }

        public override bool Invoke(SyntaxNode node, int margin)
        {
            return data.isLong;
        }
    }

/// <summary>
/// Like LongNodeMarginPredicate, but the node must equal the parent before the multiline flag is
/// consulted. A multiline parent therefore makes only the parent node long, not every node asked
/// about.
/// </summary>
[System.Serializable]
internal class ParentNodeLongPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
{
    public FormattingContext context;
    public SyntaxNode parentNode;
    public TokenStream parentStream;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ParentNodeLongPredicate(FormattingContext context, SyntaxNode parentNode, TokenStream parentStream)
    {
        this.context = context;
        this.parentNode = parentNode;
        this.parentStream = parentStream;
    }

    public override bool Invoke(SyntaxNode node, int margin)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<SyntaxNode>(parentNode, node))
        {
            if (parentStream.isMultiline)
            {
                return true;
            }

            return parentStream.IsLong(context, margin);
        }

        return false;
    }
}

/// <summary>
/// Rewrites one level of a stream for the given parent and recurses into nested streams that are
/// not yet handled. Tokens pass through unchanged.
/// </summary>
[System.Serializable]
internal class ItemLongMapper : FSharpFunc<TokenStreamItem, TokenStreamItem>
{
    public FormattingContext context;
    public SyntaxNode parentNode;
    public TokenStream parentStream;
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ItemLongMapper(FormattingContext context, SyntaxNode parentNode, TokenStream parentStream)
    {
        this.context = context;
        this.parentNode = parentNode;
        this.parentStream = parentStream;
    }

    public override TokenStreamItem Invoke(TokenStreamItem item)
    {
        switch (item.Tag)
        {
            // Plain trivia gets the parent-tied predicate and becomes a HandledTriviaItem, so a
            // later pass of this mapper takes the next case instead.
            case 1:
                {
                    var data = ((TokenStreamItem.TriviaItem)item).item;
                    FSharpFunc<SyntaxNode, FSharpFunc<int, bool>> fFunc = new ParentNodeLongPredicate(context, parentNode, parentStream);
                    return TokenStreamItem.NewHandledTriviaItem(new TriviaData(context, data.token1, data.token2, fFunc, false));
                }

            // Already handled trivia keeps its earlier long answer by wrapping the old data in
            // TriviaIsLongPredicate.
            case 2:
                {
                    var data = ((TokenStreamItem.HandledTriviaItem)item).item;
                    return TokenStreamItem.NewHandledTriviaItem(new TriviaData(context, data.token1, data.token2, new TriviaIsLongPredicate(data), false));
                }

            case 3:
                {
                    var s = (TokenStreamItem.StreamItem)item;
                    var thisStream = s.item;
                    // A handled stream is returned as is. An unhandled one has its children
                    // updated against the same parent and is wrapped in a new TokenStream.
                    if (thisStream.handled)
                    {
                        return item;
                    }
                    else
                    {
                        thisStream = s.item;
                        var l = thisStream.UpdateChildren(context, parentNode, parentStream);
                        return TokenStreamItem.NewStreamItem(new TokenStream(context, l));
                    }
                }

            default:
                {
                    return item;
                }
        }
    }
}

    [System.Serializable]
    internal partial class RecursiveVisitAction : FSharpFunc<SyntaxNode, Unit>
    {
        public RecursiveVisitor @this;

        public override Unit Invoke(SyntaxNode arg00)
        {
            @this.Visit(arg00);
            return null;
        }
    }
/// <summary>
/// F# type test against T, usable as a filter predicate over syntax nodes.
/// </summary>
[System.Serializable]
internal class NodeTypeTest<T> : FSharpFunc<SyntaxNode, bool> where T : SyntaxNode
{
    [System.Diagnostics.DebuggerNonUserCode()]
    internal NodeTypeTest()
    {
    }

    public override bool Invoke(SyntaxNode x)
    {
        return LanguagePrimitives.IntrinsicFunctions.TypeTestGeneric<T>(x);
    }
}

    [System.Serializable]
    internal partial class InvocationIndentSelector : FSharpFunc<InvocationExpressionSyntax, FSharpOption<int>>
    {
        public IndentLevelVisitor @this;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MemberAccessExpressionSyntax memberAccess;
        public override FSharpOption<int> Invoke(InvocationExpressionSyntax invocation)
        {
            return FSharpOption<int>.Some(@this.getIndentDelta(memberAccess));
        }
    }

[System.Serializable]
internal partial class MemberAccessIndentSelector : FSharpFunc<MemberAccessExpressionSyntax, FSharpOption<int>>
{
    public IndentLevelVisitor @this;
    public override FSharpOption<int> Invoke(MemberAccessExpressionSyntax memberAccess)
    {
        return Utils.nullable.Bind<InvocationExpressionSyntax, int>(memberAccess.Expression as InvocationExpressionSyntax, new InvocationIndentSelector(@this, memberAccess));
    }
}

    [System.Serializable]
    internal sealed partial class TokenIndentGetter
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IndentLevelVisitor @this;

        internal int Invoke(SyntaxToken arg)
        {
            var t = @this.context.GetTokenOptions.Invoke(arg);
            if (t != null)
            {
                var v = t;
                return v.Value.kq;
            }
            else
            {
                return 0;
            }
        }
    }

[System.Serializable]
internal partial class ChildIndentAdjuster : FSharpFunc<SyntaxNode, Unit>
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public IndentLevelVisitor @this;
    public SyntaxNode node;
    public int delta;
    public override Unit Invoke(SyntaxNode child)
    {
        var proposedIndent = @this.getIndent.Invoke(node) + delta;
        var currentIndent = @this.getIndent.Invoke(child);
        if (proposedIndent > currentIndent)
        {
            return FSharpFunc<int, SyntaxNode>.InvokeFast<Unit>(@this.setIndent, proposedIndent, child);
        }
        else
        {
            return null;
        }
    }
}

[System.Serializable]
internal partial class TokenTriviaAccumulator : OptimizedClosures.FSharpFunc<FSharpList<TokenStreamItem>, int, FSharpList<TokenStreamItem>>
{
    public FormatterVisitor @this;
    public ISyntaxTokenStream tokenStream;
    public override FSharpList<TokenStreamItem> Invoke(FSharpList<TokenStreamItem> state, int idx)
    {
        var token1 = tokenStream.GetToken(idx);
        var token2 = tokenStream.GetToken(idx + 1);
        var triviaList = (IEnumerable<SyntaxTrivia>)token1.TrailingTrivia;
        var li = SeqModule.ToList(SeqModule.Append(triviaList, token2.LeadingTrivia));
        var tid = new TriviaData(@this.context.syntaxTokenStream, token1, token2, false, false, li);
        return FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewHandledTriviaItem(tid), FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTokenItem(token1), state));
    }
}

    /// <summary>
    /// Always answers false. ApplyTriviaChanges passes it so that trivia changes are computed
    /// without treating any node as long.
    /// </summary>
    [System.Serializable]
    internal class NeverMatchPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal NeverMatchPredicate()
        {
        }

        public override bool Invoke(SyntaxNode a, int b)
        {
            return false;
        }
    }

[System.Serializable]
internal partial class UpdateChildrenCollector<TMargin> : OptimizedClosures.FSharpFunc<SyntaxNode, TMargin, bool>
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FormatterVisitor @this;
    public override bool Invoke(SyntaxNode node, TMargin margin)
    {
        var z = @this.updateChildrenSet.Add(node);
        var x = false;
        return x;
    }
}

    /// <summary>
    /// Both this predicate and FalseTokenMarginPredicate always answer false. They are given to the
    /// trivia built for child nodes and child tokens respectively.
    /// </summary>
    [System.Serializable]
    internal class FalseNodeMarginPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal FalseNodeMarginPredicate()
        {
        }

        public override bool Invoke(SyntaxNode a, int b)
        {
            return false;
        }
    }

    [System.Serializable]
    internal class FalseTokenMarginPredicate : OptimizedClosures.FSharpFunc<SyntaxNode, int, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        internal FalseTokenMarginPredicate()
        {
        }

        public override bool Invoke(SyntaxNode a, int b)
        {
            return false;
        }
    }

    [System.Serializable]
    internal partial class NodeOrTokenStreamFolder : OptimizedClosures.FSharpFunc<FSharpList<TokenStreamItem>, SyntaxNodeOrToken, FSharpList<TokenStreamItem>>
    {
        public FormatterVisitor @this;
        public override FSharpList<TokenStreamItem> Invoke(FSharpList<TokenStreamItem> state, SyntaxNodeOrToken nodeOrToken)
        {
            // This cast yields null for a token, so node is read only on the branches where
            // nodeOrToken.IsNode holds.
            var node = (CSharpSyntaxNode)nodeOrToken.AsNode();
            // A null tail marks an empty F# list. The first child has no item before it, so no
            // trivia item is created for it.
            if (!(state.TailOrNull == null))
            {
                var x = state;
                var js = x.HeadOrDefault;
                // The pair is the last token of the previous item and the first token of this
                // child. A node contributes its first token, and a token contributes itself.
                var y = nodeOrToken.IsNode ? new Tuple<SyntaxToken, SyntaxToken>(js.GetLastToken(), node.GetFirstToken(false, false, false, false)) : new Tuple<SyntaxToken, SyntaxToken>(js.GetLastToken(), nodeOrToken.AsToken());
                var z = y;
                var last = z.Item2;
                var secondLast = z.Item1;
                var token1Options = @this.context.GetTokenOptions.Invoke(secondLast);
                var token2Options = @this.context.GetTokenOptions.Invoke(last);
                EvaluateLongOrMultiline(@this, token1Options, token2Options);
                if (nodeOrToken.IsNode)
                {
                    // The trivia change is recorded before the child node is visited, so the
                    // child's stream is built from the updated token stream.
                    ApplyTriviaChanges(@this.context, secondLast, last);
                    var s1 = node.Accept<TokenStream>(@this);
                    var td = new TriviaData(@this.context, secondLast, last, token1Options, token2Options, new FalseNodeMarginPredicate(), true);
                    return FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewStreamItem(s1), FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTriviaItem(td), state));
                }
                else
                {
                    // A token child gets no trivia change and no recursion. Only the trivia item
                    // and the token are pushed.
                    var td = new TriviaData(@this.context, secondLast, last, token1Options, token2Options, new FalseTokenMarginPredicate(), true);
                    return FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTokenItem(last), FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTriviaItem(td), state));
                }
            }
            else
            {
                if (nodeOrToken.IsNode)
                {
                    var s1 = node.Accept<TokenStream>(@this);
                    return FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewStreamItem(s1), FSharpList<TokenStreamItem>.Empty);
                }
                else
                {
                    return FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTokenItem(nodeOrToken.AsToken()), FSharpList<TokenStreamItem>.Empty);
                }
            }
        }
    }
}
}
