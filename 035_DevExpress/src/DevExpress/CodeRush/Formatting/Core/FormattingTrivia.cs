/*
 * Turns formatting decisions for the gap between two adjacent tokens into Roslyn trivia, while
 * keeping the comments, directives and line breaks already in that gap. getChanges gathers the
 * user trivia wanted around the token pair and collects the first token's trailing trivia and the
 * second token's leading trivia. It maps each user-trivia group through MergeTokenTrivia, which
 * converts the group with toTrivia and supplies a lazily computed indent through
 * IndentTriviaProvider. MatchTriviaRules applies the TryMatch rules to the front of the existing
 * trivia again and again; each rule returns the unconsumed rest and an output accumulator kept
 * newest first, or null when its pattern does not fit. Indent widths come from toIndentTrivia,
 * which measures an anchor token's column and adds whole indent units from the tab settings.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace DevExpress.CodeRush.Formatting.Core {
    public static partial class FormattingTrivia {
        /// <summary>
        /// Merges two lists by walking trivia1 and consuming trivia2 only where its head equals the
        /// current trivia1 head under F# generic equality. Every item of trivia1 is kept in order,
        /// and whatever of trivia2 is left when trivia1 runs out is appended. state holds the items
        /// taken so far in reverse order and is reversed once at the end, so callers start it
        /// empty. Example: trivia1 [a,b,c] and trivia2 [b,d] give state [a], then [b,a] with
        /// trivia2 [d], then [c,b,a]; trivia1 is now empty, so the result is [a,b,c,d].
        /// </summary>
        internal static Microsoft.FSharp.Collections.FSharpList<T> MergeLists<T>(Microsoft.FSharp.Collections.FSharpList<T> trivia1, Microsoft.FSharp.Collections.FSharpList<T> trivia2, Microsoft.FSharp.Collections.FSharpList<T> state) {
            // The loop replaces tail recursion: each pass either returns or shortens trivia1, so
            // it ends after at most one pass more than trivia1's length.
            while (true) {
                // When trivia2 is used up, the rest of trivia1 follows the reversed accumulator
                // unchanged.
                if (trivia2.IsEmpty)
                    return ListModule.Append<T>(ListModule.Reverse<T>(state), trivia1);
                if (trivia1.IsEmpty)
                    return ListModule.Append<T>(ListModule.Reverse<T>(state), trivia2);
                T head2 = trivia2.Head;
                T head1 = trivia1.Head;
                Microsoft.FSharp.Collections.FSharpList<T> tail1 = trivia1.Tail;
                Microsoft.FSharp.Collections.FSharpList<T> tail2 = trivia2.Tail;
                // On a match both lists advance, so the shared item appears once; the two heads
                // are equal, so taking head1 is enough.
                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T>(head1, head2)) {
                    state = FSharpList<T>.Cons(head1, state);
                    trivia2 = tail2;
                    trivia1 = tail1;
                } else {
                    // On a mismatch only trivia1 advances; trivia2's head waits for a later equal
                    // item or for the final append.
                    state = FSharpList<T>.Cons(head1, state);
                    trivia1 = tail1;
                }
            }
        }
        /// <summary>
        /// Builds one whitespace trivia whose width is the column of an anchor token plus whole
        /// indent units. The BasedOnKind case chooses which SyntaxUtils lookup finds the anchor,
        /// and the token stream supplies the anchor's column. Width = startColumn + IndentationSize
        /// * (indentLevel + indentCount). With startColumn 8, IndentationSize 4, indentLevel 1 and
        /// an indent-map value of 2, that is 8 + 4 * 3 = 20, and GetIndentationString turns the
        /// width into text.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 2, 1 })]
        public static SyntaxTrivia toIndentTrivia(FormattingContext context, BasedOnKind basedOnKind, Int32 indentLevel, Microsoft.CodeAnalysis.SyntaxToken token) {
            ILanguageTabSettings tabSettings = context.tabSettings;
            // service pairs a node predicate, used here as the parentheses test, with a
            // node-to-token function; only the tag 3 case uses the second item.
            Tuple<Microsoft.FSharp.Core.FSharpFunc<SyntaxNode, bool>, Microsoft.FSharp.Core.FSharpFunc<SyntaxNode, SyntaxToken>> service = context.service;
            Microsoft.FSharp.Core.FSharpFunc<SyntaxNode, bool> isParentheses = service.Item1;
            FSharpOption<SyntaxToken> tokenStartOrigin;
            bool useIndentMap;
            // Only tags 1 and 2 set useIndentMap; tags 3, 4 and 5 pick other SyntaxUtils lookups
            // and leave it false, and any other tag, 0 included, falls to
            // getParentExpressionStartColumn.
            switch (basedOnKind.Tag) {
                case 1: tokenStartOrigin = SyntaxUtils.getParentStmtStartColumn(token);
                    useIndentMap = true;
                    break;
                case 2: tokenStartOrigin = SyntaxUtils.getParentDeclStartColumn(token, isParentheses);
                    useIndentMap = true;
                    break;
                case 3: tokenStartOrigin = SyntaxUtils.getParentDeclIdentifier(token, service.Item1, service.Item2);
                    useIndentMap = false;
                    break;
                case 4: tokenStartOrigin = SyntaxUtils.getParentListFirstItemStartColumn(token);
                    useIndentMap = false;
                    break;
                case 5: tokenStartOrigin = SyntaxUtils.getParentBlockStartColumn(token);
                    useIndentMap = false;
                    break;
                default: tokenStartOrigin = SyntaxUtils.getParentExpressionStartColumn(token);
                    useIndentMap = false;
                    break;
            }
            Int32 startColumn;
            // When no anchor token is found, the width starts at column 0, so only indent units
            // remain.
            if (null != tokenStartOrigin) {
                startColumn = context.syntaxTokenStream.GetCurrentColumn(tokenStartOrigin.Value);
            } else {
                startColumn = 0;
            }
            Int32 indentCount;
            // A zero indentLevel skips the map lookup, so even tags 1 and 2 then add nothing
            // beyond the anchor column; the map is queried with the token's parent node.
            if (indentLevel != 0 && useIndentMap) {
                indentCount = context.indentMap.GetIndent.Invoke(token.Parent);
            } else {
                indentCount = 0;
            }
            // Example with no anchor, IndentationSize 4 and indentLevel 2 on a default tag: 0 + 4
            // * (2 + 0) = 8.
            return SyntaxFactory.SyntaxTrivia(SyntaxKind.WhitespaceTrivia, tabSettings.GetIndentationString(startColumn + tabSettings.IndentationSize * (indentLevel + indentCount)));
        }
        /// <summary>
        /// Converts one UserTrivia case into Roslyn trivia by its union tag: 1 gives a line break,
        /// 2 and 3 wrap the carried text as single-line or multi-line comments, 4 becomes an indent
        /// measured against token, and every other tag is handled as the Whitespace case. The
        /// default branch casts without checking, so a tag other than 1 to 4 that is not Whitespace
        /// throws InvalidCastException.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static SyntaxTrivia toTrivia(FormattingContext context, Microsoft.CodeAnalysis.SyntaxToken token, UserTrivia userTrivia) {
            switch (userTrivia.Tag) {
                case 1: return SyntaxUtils.endOfLine;
                case 2: UserTrivia.SingleComment singleComment = (UserTrivia.SingleComment)(object)userTrivia;
                    return SyntaxUtils.singleComment(singleComment.item);
                case 3: UserTrivia.MultiComment multiComment = (UserTrivia.MultiComment)(object)userTrivia;
                    return SyntaxUtils.multiComment(multiComment.item);
                case 4: UserTrivia.Indent indent = (UserTrivia.Indent)(object)userTrivia;
                    // The Indent case carries a pair: the BasedOnKind anchor choice and the indent
                    // level.
                    return FormattingTrivia.toIndentTrivia(context, indent.item.Item1, indent.item.Item2, token);
                default: UserTrivia.Whitespace whitespace = (UserTrivia.Whitespace)(object)userTrivia;
                    Int32 count = whitespace.item;
                    // Whitespace becomes exactly count spaces, never tabs; a count of 0 gives an
                    // empty whitespace trivia, and a negative count makes the string constructor
                    // throw.
                    return SyntaxFactory.SyntaxTrivia(SyntaxKind.WhitespaceTrivia, new string(' ', count));
            }
        }
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static SyntaxTrivia alignMComment<TComment, TWhitespace>(TComment cmt, TWhitespace ws) {
            String commentText = cmt.ToString();
            String whitespaceText = ws.ToString();
            return SyntaxFactory.SyntaxTrivia(SyntaxKind.MultiLineCommentTrivia, Regex.Replace(commentText, "\r\n *", "\r\n" + whitespaceText));
        }
        /// <summary>
        /// Rule for whitespace directly before a line break: the whitespace is dropped, the break
        /// stays at the head of the remaining list for the next rule, and state is returned
        /// untouched. Like every TryMatch rule here, it returns null (F# None) when its pattern is
        /// not at the front of trivia; otherwise it returns the unconsumed trivia paired with the
        /// updated accumulator.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>> TryMatchSpaceEol<TState>(TState state, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.WhitespaceTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.EndOfLineTrivia)))) {
                FSharpList<SyntaxTrivia> rest = trivia.Tail;
                // Consing rest.Head back onto rest.Tail rebuilds rest, so the line break is not
                // consumed.
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>>.Some(new Tuple<FSharpList<SyntaxTrivia>, TState>(FSharpList<SyntaxTrivia>.Cons(rest.Head, rest.Tail), state));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for whitespace followed by any comment: both are consumed and pushed onto state,
        /// space first. Because state is kept newest first, the comment is consed outside the
        /// space, and the final reversal puts them back in source order.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchSpaceComment(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.WhitespaceTrivia) && SyntaxUtils.isComment(trivia.Tail.Head)))) {
                SyntaxTrivia space = trivia.Head;
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(trivia.Tail.Tail, FSharpList<SyntaxTrivia>.Cons(trivia.Tail.Head, FSharpList<SyntaxTrivia>.Cons(space, state))));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Fallback for a comment with no whitespace before it: the comment moves from trivia to
        /// the accumulator unchanged. MatchTriviaRules tries this after the more specific comment
        /// rules.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchComment(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && SyntaxUtils.isComment(trivia.Head)) {
                FSharpList<SyntaxTrivia> rest = trivia.Tail;
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(rest, FSharpList<SyntaxTrivia>.Cons(trivia.Head, state)));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for whitespace, a single-line comment and a line break. The space and the comment
        /// always move to state. The line break is pushed only when users does not start with a
        /// line break; otherwise it stays at the head of the remaining trivia for later rules.
        /// Example: with users starting with EndOfLine, trivia [ws, //x, eol, y] gives remaining
        /// [eol, y] and state [//x, ws, ...].
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchSpaceCommentEol(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> users, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((!trivia.Tail.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.WhitespaceTrivia) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.SingleLineCommentTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Tail.Head) == SyntaxKind.EndOfLineTrivia)))))) {
                SyntaxTrivia space = trivia.Head;
                SyntaxTrivia comment = trivia.Tail.Head;
                FSharpList<SyntaxTrivia> eolAndRest = trivia.Tail.Tail;
                SyntaxTrivia eol = eolAndRest.Head;
                if ((!users.IsEmpty) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(users.Head) == SyntaxKind.EndOfLineTrivia)) {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(FSharpList<SyntaxTrivia>.Cons(eol, eolAndRest.Tail), FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(space, state))));
                } else {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(eolAndRest.Tail, FSharpList<SyntaxTrivia>.Cons(eol, FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(space, state)))));
                }
            } else {
                return null;
            }
        }
        /// <summary>
        /// Same as TryMatchSpaceCommentEol without the leading whitespace: the comment moves to
        /// state, and the line break after it is pushed too unless users begins with a line break,
        /// in which case the break stays at the head of the remaining list.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchCommentEol(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> users, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.SingleLineCommentTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.EndOfLineTrivia)))) {
                SyntaxTrivia comment = trivia.Head;
                FSharpList<SyntaxTrivia> eolAndRest = trivia.Tail;
                SyntaxTrivia eol = eolAndRest.Head;
                if ((!users.IsEmpty) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(users.Head) == SyntaxKind.EndOfLineTrivia)) {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(FSharpList<SyntaxTrivia>.Cons(eol, eolAndRest.Tail), FSharpList<SyntaxTrivia>.Cons(comment, state)));
                } else {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(eolAndRest.Tail, FSharpList<SyntaxTrivia>.Cons(eol, FSharpList<SyntaxTrivia>.Cons(comment, state))));
                }
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for a line that holds only whitespace: for [eol, ws, eol, ...] the first break and
        /// the whitespace are dropped. The second break stays at the head of the remaining list,
        /// state is unchanged, and the next pass of MatchTriviaRules sees that break again.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>> TryMatchEolSpaceEol<TState>(TState state, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((!trivia.Tail.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.WhitespaceTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Tail.Head) == SyntaxKind.EndOfLineTrivia)))))) {
                FSharpList<SyntaxTrivia> eolAndRest = trivia.Tail.Tail;
                SyntaxTrivia eol = eolAndRest.Head;
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>>.Some(new Tuple<FSharpList<SyntaxTrivia>, TState>(FSharpList<SyntaxTrivia>.Cons(eol, eolAndRest.Tail), state));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Collapses two adjacent line breaks to one by dropping the first and keeping the second
        /// at the head of the remaining list. The loop reapplies the rules, so a run shrinks by one
        /// break per pass: [eol, eol, eol, c] becomes [eol, eol, c] and then [eol, c], and a run of
        /// blank lines ends as a single break.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>> TryMatchDoubleEol<TState>(TState state, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.EndOfLineTrivia)))) {
                SyntaxTrivia secondEol = trivia.Tail.Head;
                FSharpList<SyntaxTrivia> rest = trivia.Tail.Tail;
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, TState>>.Some(new Tuple<FSharpList<SyntaxTrivia>, TState>(FSharpList<SyntaxTrivia>.Cons(secondEol, rest), state));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for a line break followed by a comment: both are consumed and the comment starts a
        /// new line. The indent from userInd goes between them when it yields one; otherwise no
        /// whitespace is added. userInd is invoked only after the pattern matches, so the indent is
        /// computed only when it is needed.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchCommentIndent(FSharpList<SyntaxTrivia> state, FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && SyntaxUtils.isComment(trivia.Tail.Head)))) {
                FSharpList<SyntaxTrivia> rest = trivia.Tail.Tail;
                SyntaxTrivia eol = trivia.Head;
                SyntaxTrivia comment = trivia.Tail.Head;
                FSharpList<SyntaxTrivia> newState;
                FSharpOption<SyntaxTrivia> indent = userInd.Invoke(null);
                if (null != indent) {
                    newState = FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(indent.Value, FSharpList<SyntaxTrivia>.Cons(eol, state)));
                } else
                    newState = FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(eol, state));
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(rest, newState));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for [eol, ws, single-line comment, eol]: the comment keeps its own line and is
        /// indented with the trivia from userInd, or with the original whitespace when userInd
        /// yields nothing. The second line break is pushed to state only when users does not start
        /// with a line break; otherwise it stays at the head of the remaining list. Example with no
        /// user indent and users starting with a break: [eol, ws, //x, eol, y] gives remaining
        /// [eol, y] and state [//x, ws, eol, ...].
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchEolCommentEolIndent(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> users, FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((!trivia.Tail.Tail.IsEmpty) && ((!trivia.Tail.Tail.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.WhitespaceTrivia) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Tail.Head) == SyntaxKind.SingleLineCommentTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Tail.Tail.Head) == SyntaxKind.EndOfLineTrivia)))))))) {
                FSharpList<SyntaxTrivia> eolAndRest = trivia.Tail.Tail.Tail;
                SyntaxTrivia space = trivia.Tail.Head;
                SyntaxTrivia comment = trivia.Tail.Tail.Head;
                SyntaxTrivia firstEol = trivia.Head;
                SyntaxTrivia secondEol = eolAndRest.Head;
                SyntaxTrivia usertrivia = Operators.DefaultArg<SyntaxTrivia>(userInd.Invoke(null), space);
                if ((!users.IsEmpty) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(users.Head) == SyntaxKind.EndOfLineTrivia)) {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(FSharpList<SyntaxTrivia>.Cons(secondEol, eolAndRest.Tail), FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(usertrivia, FSharpList<SyntaxTrivia>.Cons(firstEol, state)))));
                } else {
                    return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(eolAndRest.Tail, FSharpList<SyntaxTrivia>.Cons(secondEol, FSharpList<SyntaxTrivia>.Cons(comment, FSharpList<SyntaxTrivia>.Cons(usertrivia, FSharpList<SyntaxTrivia>.Cons(firstEol, state))))));
                }
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for a line break, whitespace and a block comment. The indent is the userInd trivia
        /// or, failing that, the existing whitespace. alignMComment rewrites the comment so its
        /// continuation lines begin with that same indent text, and the whole block moves with its
        /// first line. All three trivia are consumed, and whatever follows the comment is left for
        /// later rules.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchEolSpaceAlignedComment(FSharpList<SyntaxTrivia> state, FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((!trivia.Tail.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Head) == SyntaxKind.WhitespaceTrivia) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Tail.Tail.Head) == SyntaxKind.MultiLineCommentTrivia)))))) {
                FSharpList<SyntaxTrivia> rest = trivia.Tail.Tail.Tail;
                SyntaxTrivia space = trivia.Tail.Head;
                SyntaxTrivia eol = trivia.Head;
                SyntaxTrivia comment = trivia.Tail.Tail.Head;
                SyntaxTrivia usertrivia = Operators.DefaultArg<SyntaxTrivia>(userInd.Invoke(null), space);
                SyntaxTrivia alignedComment = FormattingTrivia.alignMComment<SyntaxTrivia, SyntaxTrivia>(comment, usertrivia);
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(rest, FSharpList<SyntaxTrivia>.Cons(alignedComment, FSharpList<SyntaxTrivia>.Cons(usertrivia, FSharpList<SyntaxTrivia>.Cons(eol, state)))));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rule for a line break followed by a preprocessor directive: both move to state, and
        /// everything after the directive remains in the input. userInd is accepted but not used
        /// here. Roslyn directive trivia hold their closing line break inside their structure. When
        /// users starts with a line break and the only thing after the directive is one whitespace
        /// trivia, the directive is first passed through SyntaxUtils.removeDirectiveLastEol.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchDirectiveEol<TIndent>(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> users, TIndent userInd, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && ((!trivia.Tail.IsEmpty) && ((Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(trivia.Head) == SyntaxKind.EndOfLineTrivia) && SyntaxUtils.isDirective(trivia.Tail.Head)))) {
                FSharpList<SyntaxTrivia> newState;
                SyntaxTrivia eol = trivia.Head;
                SyntaxTrivia directive = trivia.Tail.Head;
                FSharpList<SyntaxTrivia> rest = trivia.Tail.Tail;
                // The trimming case needs rest to be exactly one whitespace trivia: [eol, #dir,
                // ws] qualifies, but [eol, #dir, ws, eol] and an empty rest do not.
                if ((!rest.IsEmpty) && rest.Tail.IsEmpty && Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(rest.Head) == SyntaxKind.WhitespaceTrivia) {
                    if ((!users.IsEmpty) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(users.Head) == SyntaxKind.EndOfLineTrivia)) {
                        SyntaxTrivia trimmedDirective = SyntaxUtils.removeDirectiveLastEol(directive);
                        newState = FSharpList<SyntaxTrivia>.Cons(trimmedDirective, FSharpList<SyntaxTrivia>.Cons(eol, state));
                    } else
                        newState = FSharpList<SyntaxTrivia>.Cons(directive, FSharpList<SyntaxTrivia>.Cons(eol, state));
                } else
                    newState = FSharpList<SyntaxTrivia>.Cons(directive, FSharpList<SyntaxTrivia>.Cons(eol, state));
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(rest, newState));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Same as TryMatchDirectiveEol for a directive at the very front of trivia with no line
        /// break before it. Only the directive is consumed, and the same test on a single trailing
        /// whitespace and a leading user line break decides whether
        /// SyntaxUtils.removeDirectiveLastEol is applied.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> TryMatchDirectiveEolOnly<TIndent>(FSharpList<SyntaxTrivia> state, FSharpList<SyntaxTrivia> users, TIndent userInd, FSharpList<SyntaxTrivia> trivia) {
            if ((!trivia.IsEmpty) && SyntaxUtils.isDirective(trivia.Head)) {
                FSharpList<SyntaxTrivia> newState;
                FSharpList<SyntaxTrivia> rest = trivia.Tail;
                SyntaxTrivia directive = trivia.Head;
                if ((!rest.IsEmpty) && rest.Tail.IsEmpty && Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(rest.Head) == SyntaxKind.WhitespaceTrivia) {
                    if ((!users.IsEmpty) && (Microsoft.CodeAnalysis.CSharp.CSharpExtensions.Kind(users.Head) == SyntaxKind.EndOfLineTrivia)) {
                        SyntaxTrivia trimmedDirective = SyntaxUtils.removeDirectiveLastEol(directive);
                        newState = FSharpList<SyntaxTrivia>.Cons(trimmedDirective, state);
                    } else
                        newState = FSharpList<SyntaxTrivia>.Cons(directive, state);
                } else
                    newState = FSharpList<SyntaxTrivia>.Cons(directive, state);
                return FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>>.Some(new Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>(rest, newState));
            } else {
                return null;
            }
        }
        /// <summary>
        /// Rewrites the existing trivia by applying the first matching rule, in a fixed order, at
        /// the front of exists until none fits, then hands the remaining existing trivia, the user
        /// trivia and the accumulator to ng. state holds the output so far, newest first. Every
        /// rule consumes at least one item of exists, so the loop ends within as many passes as
        /// exists has items. userInd is passed down unevaluated and may be invoked once for each
        /// indent rule that matches.
        /// </summary>
        internal static FSharpList<SyntaxTrivia> MatchTriviaRules(FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> userInd, FSharpList<SyntaxTrivia> exists, FSharpList<SyntaxTrivia> users, FSharpList<SyntaxTrivia> state) {
            while (true) {
                // Order matters where patterns overlap: the comment-with-line-break rules come
                // before the bare comment rules, and the directive rule with a leading break comes
                // before the one without, so the longer pattern wins.
                FSharpOption<Tuple<FSharpList<SyntaxTrivia>, FSharpList<SyntaxTrivia>>> matchValue = FormattingTrivia.TryMatchEolSpaceEol<FSharpList<SyntaxTrivia>>(state, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchDoubleEol<FSharpList<SyntaxTrivia>>(state, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchSpaceCommentEol(state, users, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchCommentEol(state, users, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchEolCommentEolIndent(state, users, userInd, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchEolSpaceAlignedComment(state, userInd, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchCommentIndent(state, userInd, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchDirectiveEol<FSharpFunc<Unit, FSharpOption<SyntaxTrivia>>>(state, users, userInd, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchDirectiveEolOnly<FSharpFunc<Unit, FSharpOption<SyntaxTrivia>>>(state, users, userInd, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchSpaceComment(state, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchComment(state, exists);
                if (null == matchValue)
                    matchValue = FormattingTrivia.TryMatchSpaceEol<FSharpList<SyntaxTrivia>>(state, exists);
                // A null here means no rule fits the front of exists; this is also what happens
                // once exists is empty, because every rule first checks for a non-empty list.
                if (null == matchValue)
                    return FormattingTrivia.ng(userInd, exists, users, state);
                // Continue with the rule's remaining input and accumulator, and try all rules
                // again from the first.
                exists = matchValue.Value.Item1;
                state = matchValue.Value.Item2;
            }
        }
        /// <summary>
        /// Finds the first user trivia that isIndent accepts and passes it to IndentTriviaSelector
        /// through Option.bind. When users has no indent entry, the result is None (null) and the
        /// selector is never called.
        /// </summary>
        internal static FSharpOption<SyntaxTrivia> FindIndentTrivia(FormattingContext context, FSharpFunc<UserTrivia, bool> isIndent, FSharpList<UserTrivia> users, Microsoft.CodeAnalysis.SyntaxToken token) {
            return OptionModule.Bind<UserTrivia, SyntaxTrivia>(new FormattingTrivia.IndentTriviaSelector(context, token), ListModule.TryFind<UserTrivia>(isIndent, users));
        }
        /// <summary>
        /// Computes the trivia to place between token1 and token2. DomainHelpers supplies user
        /// trivia for each token; the second part of token1's result and the first part of token2's
        /// are kept and combined by mergeUserTrivia. Each resulting group and its token is then
        /// merged with the full existing trivia between the tokens. The result is (changed,
        /// isMultiLine, trivia); with no user trivia it is (false, false, empty), and the existing
        /// trivia is never read.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        public static Tuple<bool, bool, FSharpList<SyntaxTrivia>> getChanges(FormattingContext context, Microsoft.CodeAnalysis.SyntaxToken token1, Microsoft.CodeAnalysis.SyntaxToken token2, FSharpOption<TokenOptions> token1Options, FSharpOption<TokenOptions> token2Options, FSharpFunc<SyntaxNode, FSharpFunc<int, bool>> isLongOrMultiline) {
            FSharpFunc<UserTrivia, bool> isIndent = new FormattingTrivia.IsIndentUserTrivia();
            int rightMargin = context.options.rightMargin;
            // Both lookups use the same rightMargin and the caller's isLongOrMultiline test, so
            // the two tokens are judged by one margin.
            Tuple<FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>, FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>> tuple = DomainHelpers.getTokenUserTrivia<int>(isLongOrMultiline, rightMargin, token1, token1Options);
            FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> tokenUserTrivias1 = tuple.Item2;
            Tuple<FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>, FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>>> tuple2 = DomainHelpers.getTokenUserTrivia<int>(isLongOrMultiline, rightMargin, token2, token2Options);
            FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> tokenUserTrivias2 = tuple2.Item1;
            FSharpList<Tuple<FSharpList<UserTrivia>, SyntaxToken>> targetUserTrivias = FormattingTrivia.mergeUserTrivia(tokenUserTrivias1, tokenUserTrivias2);
            if (targetUserTrivias.IsEmpty) {
                return new Tuple<bool, bool, FSharpList<SyntaxTrivia>>(false, false, FSharpList<SyntaxTrivia>.Empty);
            }
            // The existing trivia between the tokens is token1's trailing trivia followed by
            // token2's leading trivia; every group is merged against this same full list.
            FSharpList<SyntaxTrivia> existTrvs = SeqModule.ToList<SyntaxTrivia>(SeqModule.Append<SyntaxTrivia>(token1.TrailingTrivia, token2.LeadingTrivia));
            FSharpList<FSharpList<SyntaxTrivia>> mergedTrivias = ListModule.Map<Tuple<FSharpList<UserTrivia>, SyntaxToken>, FSharpList<SyntaxTrivia>>(new FormattingTrivia.MergeTokenTrivia(context, isIndent, existTrvs), targetUserTrivias);
            // The per-group results are joined in the order of targetUserTrivias.
            FSharpList<SyntaxTrivia> triviaiList = ListModule.Concat<SyntaxTrivia>(mergedTrivias);
            // On this path changed is always true, even when the merged trivia equals what was
            // already there.
            bool changed = true;
            bool isMultiLine;
            // The gap counts as multi-line when either token's options say so; token2 is checked
            // only when token1's check is false.
            if (DomainHelpers.getIsLongOrMultiline<int>(isLongOrMultiline, rightMargin, token1Options)) {
                isMultiLine = true;
            } else
                isMultiLine = DomainHelpers.getIsLongOrMultiline<int>(isLongOrMultiline, rightMargin, token2Options);
            return new Tuple<bool, bool, FSharpList<SyntaxTrivia>>(changed, isMultiLine, triviaiList);
        }
        /// <summary>
        /// Predicate used as isIndent: it accepts only the UserTrivia case with tag 4, the Indent
        /// case that toTrivia sends to toIndentTrivia.
        /// </summary>
        [Serializable]
        internal class IsIndentUserTrivia : FSharpFunc<UserTrivia, bool> {
            [DebuggerNonUserCode]
            internal IsIndentUserTrivia() {
            }
            public override bool Invoke(UserTrivia userTrivia) {
                return userTrivia.Tag == 4;
            }
        }
        [Serializable]
        internal partial class IndentTriviaSelector : FSharpFunc<UserTrivia, FSharpOption<SyntaxTrivia>> {
            /// <summary>
            /// Holds the formatting context and token that FindIndentTrivia supplies to this
            /// selector for the chosen indent entry.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FormattingContext context;
            public Microsoft.CodeAnalysis.SyntaxToken token;
            [DebuggerNonUserCode]
            internal IndentTriviaSelector(FormattingContext context,Microsoft.CodeAnalysis.SyntaxToken token) {
                this.context = context;
                this.token = token;
            }
        }
        /// <summary>
        /// Maps each UserTrivia to Roslyn trivia with toTrivia, with context and token fixed for
        /// one group, so indent entries are measured against that group's token.
        /// </summary>
        [Serializable]
        internal class UserTriviaConverter : FSharpFunc<UserTrivia, SyntaxTrivia> {
            public FormattingContext context;
            public Microsoft.CodeAnalysis.SyntaxToken token;
            [DebuggerNonUserCode]
            internal UserTriviaConverter(FormattingContext context,Microsoft.CodeAnalysis.SyntaxToken token) {
                this.context = context;
                this.token = token;
            }
            public override SyntaxTrivia Invoke(UserTrivia userTrivia) {
                return FormattingTrivia.toTrivia(context, token, userTrivia);
            }
        }
        /// <summary>
        /// Lazy indent source that the match rules receive as userInd: each Invoke runs
        /// FindIndentTrivia again over the captured users, and no result is kept between calls.
        /// </summary>
        [Serializable]
        internal class IndentTriviaProvider : FSharpFunc<Unit, FSharpOption<SyntaxTrivia>> {
            public FormattingContext context;
            public FSharpFunc<UserTrivia, bool> isIndent;
            public FSharpList<UserTrivia> users;
            public Microsoft.CodeAnalysis.SyntaxToken token;
            [DebuggerNonUserCode]
            internal IndentTriviaProvider(FormattingContext context,FSharpFunc<UserTrivia, bool> isIndent,FSharpList<UserTrivia> users,Microsoft.CodeAnalysis.SyntaxToken token) {
                this.context = context;
                this.isIndent = isIndent;
                this.users = users;
                this.token = token;
            }
            public override FSharpOption<SyntaxTrivia> Invoke(Unit unitVar0) {
                return FormattingTrivia.FindIndentTrivia(context, isIndent, users, token);
            }
        }
        /// <summary>
        /// Per-group mapping used by getChanges. For a pair of user trivia and its token, it
        /// converts the user trivia with UserTriviaConverter and builds an IndentTriviaProvider
        /// over the same user trivia and token. It then passes both, together with the shared
        /// existing trivia, to mergeTrivia.
        /// </summary>
        [Serializable]
        internal class MergeTokenTrivia : FSharpFunc<Tuple<FSharpList<UserTrivia>, Microsoft.CodeAnalysis.SyntaxToken>, FSharpList<SyntaxTrivia>> {
            public FormattingContext context;
            public FSharpFunc<UserTrivia, bool> isIndent;
            public FSharpList<SyntaxTrivia> existTrivia;
            [DebuggerNonUserCode]
            internal MergeTokenTrivia(FormattingContext context,FSharpFunc<UserTrivia, bool> isIndent,FSharpList<SyntaxTrivia> existTrivia) {
                this.context = context;
                this.isIndent = isIndent;
                this.existTrivia = existTrivia;
            }
            public override FSharpList<SyntaxTrivia> Invoke(Tuple<FSharpList<UserTrivia>, Microsoft.CodeAnalysis.SyntaxToken> tupledArg) {
                FSharpList<UserTrivia> utrvs = tupledArg.Item1;
                Microsoft.CodeAnalysis.SyntaxToken token = tupledArg.Item2;
                // The provider gets the original UserTrivia list, not the converted one, because
                // isIndent tests UserTrivia tags.
                return FormattingTrivia.mergeTrivia(existTrivia, ListModule.Map<UserTrivia, SyntaxTrivia>(new FormattingTrivia.UserTriviaConverter(context, token), utrvs), new FormattingTrivia.IndentTriviaProvider(context, isIndent, utrvs, token));
            }
        }
    }
}
