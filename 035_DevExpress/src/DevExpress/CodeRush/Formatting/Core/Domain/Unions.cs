namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using Microsoft.CodeAnalysis;
    using Microsoft.FSharp.Core;
    using App.Formatting2;

    // The formatter's F# unions, written in the shape F# compiles them to (a base class with a Tag,
    // one nested class per case holding its field in `item`, New... factories and static values for
    // the cases without fields), with the tag numbers the files of this part switch on.

    /// <summary>Where an alignment measures from. Tags as FormattingDomainHelpers.toUserTrivia maps them.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class AlignKind {
        AlignKind(int tag) { Tag = tag; }
        public int Tag { get; }
        public static AlignKind WithExpression { get; } = new AlignKind(0);
        public static AlignKind WithStatement { get; } = new AlignKind(1);
        public static AlignKind WithDeclarationName { get; } = new AlignKind(2);
        public static AlignKind WithDeclaration { get; } = new AlignKind(3);
        public static AlignKind WithFirstListItem { get; } = new AlignKind(4);
    }

    /// <summary>The construct an indent starts from. Tags as FormattingTrivia.toIndentTrivia reads them.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class BasedOnKind {
        BasedOnKind(int tag) { Tag = tag; }
        public int Tag { get; }
        public static BasedOnKind Exp { get; } = new BasedOnKind(0);
        public static BasedOnKind Stmt { get; } = new BasedOnKind(1);
        public static BasedOnKind Decl { get; } = new BasedOnKind(2);
        public static BasedOnKind DeclName { get; } = new BasedOnKind(3);
        public static BasedOnKind FirstItem { get; } = new BasedOnKind(4);
        public static BasedOnKind Block { get; } = new BasedOnKind(5);
    }

    /// <summary>Which side of its token a wrap breaks the line (tag 1 breaks after it).</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class WrapKind {
        WrapKind(int tag) { Tag = tag; }
        public int Tag { get; }
        public static WrapKind WrapBefore { get; } = new WrapKind(0);
        public static WrapKind WrapAfter { get; } = new WrapKind(1);
    }

    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class WrapOption {
        internal WrapOption(int tag) { Tag = tag; }
        public int Tag { get; }
        public static WrapOption NoWrap { get; } = new NoWrapCase();
        public static WrapOption NewWrapIfLong(WrapKind item) => new WrapIfLong(item);
        public static WrapOption NewWrap(WrapKind item) => new Wrap(item);
        public bool IsNoWrap => Tag == 0;
        public bool IsWrapIfLong => Tag == 1;
        public bool IsWrap => Tag == 2;
        sealed class NoWrapCase : WrapOption { internal NoWrapCase() : base(0) { } }
        public sealed class WrapIfLong : WrapOption {
            internal readonly WrapKind item;
            internal WrapIfLong(WrapKind item) : base(1) { this.item = item; }
            public WrapKind Item => item;
        }
        public sealed class Wrap : WrapOption {
            internal readonly WrapKind item;
            internal Wrap(WrapKind item) : base(2) { this.item = item; }
            public WrapKind Item => item;
        }
    }

    /// <summary>How many spaces a spacing rule puts beside its token: leave them, none, or one.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class SpacesKind : IComparable {
        SpacesKind(int tag) { Tag = tag; }
        public int Tag { get; }
        public static SpacesKind Ignore { get; } = new SpacesKind(0);
        public static SpacesKind NoSpace { get; } = new SpacesKind(1);
        public static SpacesKind Space { get; } = new SpacesKind(2);
        public int CompareTo(object obj) => Tag.CompareTo(((SpacesKind)obj).Tag);
    }

    /// <summary>The trivia a rule asks for. Tags as FormattingTrivia.toTrivia reads them.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class UserTrivia {
        internal UserTrivia(int tag) { Tag = tag; }
        public int Tag { get; }
        public static UserTrivia NewWhitespace(int item) => new Whitespace(item);
        public static UserTrivia EndOfLine { get; } = new EndOfLineCase();
        public static UserTrivia NewSingleComment(string item) => new SingleComment(item);
        public static UserTrivia NewMultiComment(string item) => new MultiComment(item);
        public static UserTrivia NewIndent(Tuple<BasedOnKind, int> item) => new Indent(item);
        sealed class EndOfLineCase : UserTrivia { internal EndOfLineCase() : base(1) { } }
        public sealed class Whitespace : UserTrivia {
            internal readonly int item;
            internal Whitespace(int item) : base(0) { this.item = item; }
            public int Item => item;
        }
        public sealed class SingleComment : UserTrivia {
            internal readonly string item;
            internal SingleComment(string item) : base(2) { this.item = item; }
            public string Item => item;
        }
        public sealed class MultiComment : UserTrivia {
            internal readonly string item;
            internal MultiComment(string item) : base(3) { this.item = item; }
            public string Item => item;
        }
        public sealed class Indent : UserTrivia {
            internal readonly Tuple<BasedOnKind, int> item;
            internal Indent(Tuple<BasedOnKind, int> item) : base(4) { this.item = item; }
            public Tuple<BasedOnKind, int> Item => item;
        }
    }

    /// <summary>One piece of a formatted token stream. Tags as the stream's folders switch on them.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class TokenStreamItem {
        internal TokenStreamItem(int tag) { Tag = tag; }
        public int Tag { get; }
        public bool IsTokenItem => Tag == 0;
        public bool IsTriviaItem => Tag == 1;
        public bool IsHandledTriviaItem => Tag == 2;
        public bool IsStreamItem => Tag == 3;
        /// <summary>The item's first token: none for trivia.</summary>
        public FSharpOption<SyntaxToken> GetFirstToken() {
            switch (this) {
                case TokenItem t: return FSharpOption<SyntaxToken>.Some(t.item);
                case StreamItem s: return FSharpOption<SyntaxToken>.Some(s.item.GetFirstToken());
                default: return null;
            }
        }
        /// <summary>The item's last token: for trivia, the token it follows.</summary>
        public SyntaxToken GetLastToken() {
            switch (this) {
                case TokenItem t: return t.item;
                case StreamItem s: return s.item.GetLastToken();
                case TriviaItem d: return d.item.token1;
                default: return ((HandledTriviaItem)this).item.token1;
            }
        }
        public static TokenStreamItem NewTokenItem(SyntaxToken item) => new TokenItem(item);
        public static TokenStreamItem NewTriviaItem(TriviaData item) => new TriviaItem(item);
        public static TokenStreamItem NewHandledTriviaItem(TriviaData item) => new HandledTriviaItem(item);
        public static TokenStreamItem NewStreamItem(TokenStream item) => new StreamItem(item);
        public sealed class TokenItem : TokenStreamItem {
            internal readonly SyntaxToken item;
            internal TokenItem(SyntaxToken item) : base(0) { this.item = item; }
            public SyntaxToken Item => item;
        }
        public sealed class TriviaItem : TokenStreamItem {
            internal readonly TriviaData item;
            internal TriviaItem(TriviaData item) : base(1) { this.item = item; }
            public TriviaData Item => item;
        }
        public sealed class HandledTriviaItem : TokenStreamItem {
            internal readonly TriviaData item;
            internal HandledTriviaItem(TriviaData item) : base(2) { this.item = item; }
            public TriviaData Item => item;
        }
        public sealed class StreamItem : TokenStreamItem {
            internal readonly TokenStream item;
            internal StreamItem(TokenStream item) : base(3) { this.item = item; }
            public TokenStream Item => item;
        }
    }
}
