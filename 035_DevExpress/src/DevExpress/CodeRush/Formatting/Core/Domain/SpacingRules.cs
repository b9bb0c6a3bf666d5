namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using System.Collections;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    // The spacing rules (F# records of one field: how many spaces), compared and hashed by that field.

    /// <summary>The rule for the space before the parenthesis of a call's arguments.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BeforeMethodCallParenthesesOption : IEquatable<BeforeMethodCallParenthesesOption>, IStructuralEquatable, IComparable {
        public BeforeMethodCallParenthesesOption(SpacesKind spaces) { Spaces = spaces; }
        public SpacesKind Spaces { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.NewOpenParenOfArgumentList(Tuple.Create(0, 0)), Spaces, SpacesKind.Ignore, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0)
            });
        public bool Equals(BeforeMethodCallParenthesesOption other) => other != null && other.Spaces.Tag == Spaces.Tag;
        public override bool Equals(object obj) => Equals(obj as BeforeMethodCallParenthesesOption);
        public bool Equals(object other, IEqualityComparer comparer) => Equals(other);
        public override int GetHashCode() => Spaces.Tag;
        public int GetHashCode(IEqualityComparer comparer) => Spaces.Tag;
        public int CompareTo(object obj) => Spaces.CompareTo(((BeforeMethodCallParenthesesOption)obj).Spaces);
    }

    /// <summary>The rule for the space after the logical not operator.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AfterLogicalNotOperatorOption : IEquatable<AfterLogicalNotOperatorOption>, IStructuralEquatable, IComparable {
        public AfterLogicalNotOperatorOption(SpacesKind spaces) { Spaces = spaces; }
        public SpacesKind Spaces { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.LogicalNotOperator, SpacesKind.Ignore, Spaces, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0)
            });
        public bool Equals(AfterLogicalNotOperatorOption other) => other != null && other.Spaces.Tag == Spaces.Tag;
        public override bool Equals(object obj) => Equals(obj as AfterLogicalNotOperatorOption);
        public bool Equals(object other, IEqualityComparer comparer) => Equals(other);
        public override int GetHashCode() => Spaces.Tag;
        public int GetHashCode(IEqualityComparer comparer) => Spaces.Tag;
        public int CompareTo(object obj) => Spaces.CompareTo(((AfterLogicalNotOperatorOption)obj).Spaces);
    }

    /// <summary>The rule for the spaces around && and ||.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AroundLogicalOperatorsOption : IEquatable<AroundLogicalOperatorsOption>, IStructuralEquatable, IComparable {
        public AroundLogicalOperatorsOption(SpacesKind spaces) { Spaces = spaces; }
        public SpacesKind Spaces { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.LogicalAndOperator, Spaces, Spaces, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0),
                TriviaProviders.Create(TokenKind.LogicalOrOperator, Spaces, Spaces, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0)
            });
        public bool Equals(AroundLogicalOperatorsOption other) => other != null && other.Spaces.Tag == Spaces.Tag;
        public override bool Equals(object obj) => Equals(obj as AroundLogicalOperatorsOption);
        public bool Equals(object other, IEqualityComparer comparer) => Equals(other);
        public override int GetHashCode() => Spaces.Tag;
        public int GetHashCode(IEqualityComparer comparer) => Spaces.Tag;
        public int CompareTo(object obj) => Spaces.CompareTo(((AroundLogicalOperatorsOption)obj).Spaces);
    }

    /// <summary>The rule for the spaces within the parentheses of a call's arguments.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class WithinMethodCallParenthesesOption : IEquatable<WithinMethodCallParenthesesOption>, IStructuralEquatable, IComparable {
        public WithinMethodCallParenthesesOption(SpacesKind spaces) { Spaces = spaces; }
        public SpacesKind Spaces { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.NewOpenParenOfArgumentList(Tuple.Create(0, 0)), SpacesKind.Ignore, Spaces, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0),
                TriviaProviders.Create(TokenKind.NewCloseParenOfArgumentList(Tuple.Create(0, 0)), Spaces, SpacesKind.Ignore, WrapOption.NoWrap, Tuple.Create(AlignKind.WithExpression, 0), 0)
            });
        public bool Equals(WithinMethodCallParenthesesOption other) => other != null && other.Spaces.Tag == Spaces.Tag;
        public override bool Equals(object obj) => Equals(obj as WithinMethodCallParenthesesOption);
        public bool Equals(object other, IEqualityComparer comparer) => Equals(other);
        public override int GetHashCode() => Spaces.Tag;
        public int GetHashCode(IEqualityComparer comparer) => Spaces.Tag;
        public int CompareTo(object obj) => Spaces.CompareTo(((WithinMethodCallParenthesesOption)obj).Spaces);
    }
}

namespace DevExpress.CodeRush.Formatting.Core {
    public abstract partial class SpacesOption {
        /// <summary>The case numbers, as the case constructors set them.</summary>
        public static class Tags {
            public const int BeforeTokenSpaces = 0;
            public const int AfterTokenSpaces = 1;
            public const int AroundTokenSpaces = 2;
            public const int WithinTokensSpaces = 3;
        }
    }

    public static partial class SyntaxTokenStreamUtil {
        public static bool isEol(char ch) => ch == '\r' || ch == '\n';
        /// <summary>The text after the last line break, or the whole text when it has none.</summary>
        public static string GetLastLine(string text) {
            int index = text.LastIndexOfAny(new[] { '\r', '\n' });
            return index < 0 ? text : text.Substring(index + 1);
        }
    }
}
