namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Formatting2;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The tokens of a syntax tree in order, with the trivia between each two of them; the formatter changes
    /// the trivia here (by the index of the token before it, -1 for the trivia before the first token) and
    /// measures columns as the text would be after the changes.
    /// </summary>
    public class SyntaxTokenStream : ISyntaxTokenStream {
        readonly List<SyntaxToken> tokens;
        readonly Dictionary<SyntaxToken, int> indexes;
        readonly Dictionary<int, ITriviaInfo> changes = new Dictionary<int, ITriviaInfo>();

        public SyntaxTokenStream(SyntaxNode root, int tabSize) {
            tokens = root.DescendantTokens().Where(t => t.RawKind != 0 && !t.IsMissing).ToList();
            indexes = SyntaxTokenStreamUtil.createTokenIndexMap(tokens);
            TabSize = tabSize;
        }
        public int Count => tokens.Count;
        public int TabSize { get; set; }
        /// <summary>The changed trivia, by the index of the token before it.</summary>
        public IEnumerable<ITriviaInfo> ChangedTrivia => changes.OrderBy(c => c.Key).Select(c => c.Value);

        public SyntaxToken GetToken(int index) => index >= 0 && index < tokens.Count ? tokens[index] : SyntaxUtils.defaultToken;
        public int GetTokenIndex(SyntaxToken token) => token.RawKind == 0 ? -1 : indexes[token];
        public ITokenInfo GetTokenInfo(SyntaxToken token) => new TokenInfo(this, GetTokenIndex(token));

        public ITriviaInfo GetTriviaInfo(int triviaTokenIndex) {
            ITriviaInfo changed;
            if (changes.TryGetValue(triviaTokenIndex, out changed))
                return changed;
            var token1 = GetToken(triviaTokenIndex);
            var token2 = GetToken(triviaTokenIndex + 1);
            return new ChangedTriviaInfo(this, token1, token2, new SyntaxTriviaList().AddRange(token1.TrailingTrivia).AddRange(token2.LeadingTrivia));
        }
        public ITriviaInfo GetTriviaInfo(ITokenInfo leadingTokenInfo, ITokenInfo trailingTokenInfo) => GetTriviaInfo(leadingTokenInfo.Index);
        public ITriviaInfo GetTriviaInfo(SyntaxToken leadingToken, SyntaxToken trailingToken) => GetTriviaInfo(leadingToken.RawKind == 0 ? GetTokenIndex(trailingToken) - 1 : GetTokenIndex(leadingToken));
        public void ChangeTrivia(int triviaTokenIndex, ITriviaInfo newTrivia) => changes[triviaTokenIndex] = newTrivia;
        public void ChangeTrivia(SyntaxToken triviaToken, ITriviaInfo newTrivia) => ChangeTrivia(triviaToken.RawKind == 0 ? GetTokenIndex(newTrivia.Token2) - 1 : GetTokenIndex(triviaToken), newTrivia);

        public ITokenInfo GetPrevTokenInfo(ITokenInfo currentToken) => new TokenInfo(this, currentToken.Index - 1);
        public ITokenInfo GetNextTokenInfo(ITokenInfo currentToken) => new TokenInfo(this, currentToken.Index + 1);

        public int GetCurrentColumn(SyntaxToken token) => GetCurrentColumn(GetTokenInfo(token));
        public int GetCurrentColumn(ITokenInfo tokenInfo) {
            return TokenStreamFunctions.GetColumnBeforeToken(this, this, tokenInfo,
                FSharpFunc<Tuple<ITokenInfo, ITokenInfo>, ITriviaInfo>.FromConverter(pair => GetTriviaInfo(pair.Item1, pair.Item2)), 0);
        }
        public int GetSourceColumn(SyntaxToken token) {
            var text = token.SyntaxTree.GetText();
            var line = text.Lines.GetLineFromPosition(token.SpanStart);
            return SyntaxTokenStreamUtil.getColumnFromLineOffset(line, token.SpanStart - line.Start, TabSize);
        }
        public int GetSourceColumn(ITokenInfo tokenInfo) => GetSourceColumn(tokenInfo.Token);
        public int GetSourceTreeColumn(int triviaIndex, SyntaxToken token) => GetSourceColumn(token);
        public string GetSourceText(SyntaxToken token1, SyntaxToken token2) => token1.SyntaxTree.GetText().ToString(TextSpan.FromBounds(token1.SpanStart, token2.Span.End));
        public ITokenContentInfo GetTokenContentInfo(SyntaxToken token) => getTokenContentInfo(this, GetTokenInfo(token));
        public bool IsMultiLineToken(SyntaxToken token) => SyntaxTokenStreamUtil.hasEol(token.ToString());

        public string ToFullString() => string.Concat(tokens.Select((t, i) => t.ToString() + (i + 1 < tokens.Count ? GetTriviaInfo(i).ToFullString() : "")));
        public string ToFullStringWithLeadingAndTrailing() => GetTriviaInfo(-1).ToFullString() + ToFullString() + GetTriviaInfo(tokens.Count - 1).ToFullString();

        internal int calcSpaces(ITriviaInfo trivia) => trivia.GetSpaces();
        internal bool containsLineBreaks(ITriviaInfo trivia) => trivia.ContainsLineBreaks;
        /// <summary>A token's width, and whether it spans lines (then only its last line counts and the walk back ends).</summary>
        internal Tuple<int, bool> getTokenLength(ISyntaxTokenStream stream, SyntaxToken token) {
            var text = token.ToString();
            var multiLine = SyntaxTokenStreamUtil.hasEol(text);
            return Tuple.Create(multiLine ? SyntaxTokenStreamUtil.GetTextColumn(text, stream.TabSize, 0) : text.Length, multiLine);
        }
        internal TokenContentInfo getTokenContentInfo(ISyntaxTokenStream stream, ITokenInfo token) {
            var length = getTokenLength(stream, token.Token);
            return new TokenContentInfo(length.Item1, length.Item2);
        }

        sealed class TokenInfo : ITokenInfo {
            public TokenInfo(SyntaxTokenStream stream, int index) { this.stream = stream; Index = index; }
            readonly SyntaxTokenStream stream;
            public int Index { get; }
            public ISyntaxTokenStream Stream => stream;
            public SyntaxToken Token => stream.GetToken(Index);
            public ITokenInfo GetNext() => stream.GetNextTokenInfo(this);
            public ITokenInfo GetPrevious() => stream.GetPrevTokenInfo(this);
        }
    }

    public sealed class TokenContentInfo : ITokenContentInfo {
        public TokenContentInfo(int length, bool isMultiLine) { Length = length; IsMultiLine = isMultiLine; }
        public int Length { get; }
        public bool IsMultiLine { get; }
    }

    /// <summary>The trivia between two tokens, as it stands or as the formatter changed it.</summary>
    public sealed class ChangedTriviaInfo : ITriviaInfo {
        readonly SyntaxTriviaList trivia;
        public ChangedTriviaInfo(ISyntaxTokenStream stream, SyntaxToken token1, SyntaxToken token2, SyntaxTriviaList trivia) {
            Stream = stream;
            Token1 = token1;
            Token2 = token2;
            this.trivia = trivia;
        }
        public ISyntaxTokenStream Stream { get; }
        public SyntaxToken Token1 { get; }
        public SyntaxToken Token2 { get; }
        public bool ContainsLineBreaks => SyntaxTokenStreamUtil.hasEol(ToFullString());
        public string ToFullString() => trivia.ToFullString();
        /// <summary>The width the trivia takes on the line its second token stands on.</summary>
        public int GetSpaces() => SyntaxTokenStreamUtil.GetTextColumn(ToFullString(), Stream.TabSize, 0);
        internal SyntaxTriviaList Trivia => trivia;
    }

    /// <summary>The trivia between two tokens of a formatted token stream, and whether its rule found the line long.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TriviaData {
        internal readonly ISyntaxTokenStream tokenStream;
        internal readonly int triviaInfoIdx;
        internal readonly SyntaxToken token1;
        internal readonly SyntaxToken token2;
        internal readonly bool isLong;
        internal readonly bool changed;

        public TriviaData(ISyntaxTokenStream tokenStream, SyntaxToken token1, SyntaxToken token2, bool isLong, bool changed, Microsoft.FSharp.Collections.FSharpList<SyntaxTrivia> trivia) {
            this.tokenStream = tokenStream;
            this.token1 = token1;
            this.token2 = token2;
            this.isLong = isLong;
            this.changed = changed;
            triviaInfoIdx = token1.RawKind == 0 ? tokenStream.GetTokenIndex(token2) - 1 : tokenStream.GetTokenIndex(token1);
        }
        /// <summary>The gap's trivia under the tokens' rules, with <paramref name="isLongOrMultiline"/> deciding WrapIfLong.</summary>
        public TriviaData(FormattingContext context, SyntaxToken token1, SyntaxToken token2, FSharpFunc<SyntaxNode, FSharpFunc<int, bool>> isLongOrMultiline, bool changed)
            : this(context, token1, token2, context.GetTokenOptions.Invoke(token1), context.GetTokenOptions.Invoke(token2), isLongOrMultiline, changed) {
        }
        /// <summary>Works out the gap's trivia from the tokens' rules and, where they ask for any, changes it in the stream.</summary>
        public TriviaData(FormattingContext context, SyntaxToken token1, SyntaxToken token2, FSharpOption<TokenOptions> token1Options, FSharpOption<TokenOptions> token2Options, FSharpFunc<SyntaxNode, FSharpFunc<int, bool>> isLongOrMultiline, bool changed) {
            tokenStream = context.syntaxTokenStream;
            this.token1 = token1;
            this.token2 = token2;
            triviaInfoIdx = tokenStream.GetTokenIndex(token1);
            var result = FormattingTrivia.getChanges(context, token1, token2, token1Options, token2Options, isLongOrMultiline);
            isLong = result.Item2;
            this.changed = result.Item1;
            if (result.Item1)
                tokenStream.ChangeTrivia(token1, new ChangedTriviaInfo(tokenStream, token1, token2, Microsoft.CodeAnalysis.CSharp.SyntaxFactory.TriviaList(result.Item3)));
        }
    }
}
