namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using Microsoft.FSharp.Core;
    using App.Formatting2;

    /// <summary>
    /// The tokens a formatting rule can be attached to, in the tag order of DomainHelpers.toSyntaxKind and
    /// satisfyTokenContext. The list delimiters carry (item count tolerance, indent) as their field; their
    /// equality, hash and order are TokenKindHelpers'.
    /// </summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class TokenKind : IEquatable<TokenKind>, IComparable<TokenKind>, IComparable {
        internal TokenKind(int tag) { _tag = tag; }
        internal readonly int _tag;
        public int Tag => _tag;
        bool HasItem => (Tag >= 4 && Tag <= 6) || (Tag >= 35 && Tag <= 48);
        public bool Equals(TokenKind other) => other != null && other.Tag == Tag && TokenKindHelpers.AreTokensEqual(this, other, null);
        public override bool Equals(object obj) => Equals(obj as TokenKind);
        public override int GetHashCode() => HasItem ? TokenKindHelpers.GetTokenHash(this, null) : Tag;
        public int CompareTo(TokenKind other) => other.Tag != Tag ? Tag.CompareTo(other.Tag) : TokenKindHelpers.CompareTokenPositions(this, other, null);
        public int CompareTo(object obj) => CompareTo((TokenKind)obj);
        sealed class Simple : TokenKind { internal Simple(int tag) : base(tag) { } }
        public static TokenKind CloseBraceOfNamespace { get; } = new Simple(0);
        public static TokenKind CloseBraceOfClass { get; } = new Simple(1);
        public static TokenKind CloseBraceOfMethod { get; } = new Simple(2);
        public static TokenKind CloseBraceOfIf { get; } = new Simple(3);
        public static TokenKind NewOpenParenOfParameterList(Tuple<int, int> item) => new OpenParenOfParameterList(item);
        public sealed class OpenParenOfParameterList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenParenOfParameterList(Tuple<int, int> item) : base(4) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseParenOfParameterList(Tuple<int, int> item) => new CloseParenOfParameterList(item);
        public sealed class CloseParenOfParameterList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseParenOfParameterList(Tuple<int, int> item) : base(5) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCommaOfParameterList(Tuple<int, int> item) => new CommaOfParameterList(item);
        public sealed class CommaOfParameterList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CommaOfParameterList(Tuple<int, int> item) : base(6) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind QuestionOfTernary { get; } = new Simple(7);
        public static TokenKind ColonOfTernary { get; } = new Simple(8);
        public static TokenKind WhereOfQuery { get; } = new Simple(9);
        public static TokenKind OrderByOfQuery { get; } = new Simple(10);
        public static TokenKind SelectOfQuery { get; } = new Simple(11);
        public static TokenKind PlusOperator { get; } = new Simple(12);
        public static TokenKind MinusOperator { get; } = new Simple(13);
        public static TokenKind MultiplyOperator { get; } = new Simple(14);
        public static TokenKind DivideOperator { get; } = new Simple(15);
        public static TokenKind ModuloOperator { get; } = new Simple(16);
        public static TokenKind LeftShiftOperator { get; } = new Simple(17);
        public static TokenKind RightShiftOperator { get; } = new Simple(18);
        public static TokenKind LogicalOrOperator { get; } = new Simple(19);
        public static TokenKind LogicalAndOperator { get; } = new Simple(20);
        public static TokenKind BitwiseAndOperator { get; } = new Simple(21);
        public static TokenKind BitwiseOrOperator { get; } = new Simple(22);
        public static TokenKind ExclusiveOrOperator { get; } = new Simple(23);
        public static TokenKind AssignOperator { get; } = new Simple(24);
        public static TokenKind AddAssignOperator { get; } = new Simple(25);
        public static TokenKind SubtractAssignOperator { get; } = new Simple(26);
        public static TokenKind MultiplyAssignOperator { get; } = new Simple(27);
        public static TokenKind DivideAssignOperator { get; } = new Simple(28);
        public static TokenKind ModuloAssignOperator { get; } = new Simple(29);
        public static TokenKind LeftShiftAssignOperator { get; } = new Simple(30);
        public static TokenKind RightShiftAssignOperator { get; } = new Simple(31);
        public static TokenKind AndAssignOperator { get; } = new Simple(32);
        public static TokenKind OrAssignOperator { get; } = new Simple(33);
        public static TokenKind ExclusiveOrAssignOperator { get; } = new Simple(34);
        public static TokenKind NewOpenBracketOfParameterList(Tuple<int, int> item) => new OpenBracketOfParameterList(item);
        public sealed class OpenBracketOfParameterList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenBracketOfParameterList(Tuple<int, int> item) : base(35) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseBracketOfParameterList(Tuple<int, int> item) => new CloseBracketOfParameterList(item);
        public sealed class CloseBracketOfParameterList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseBracketOfParameterList(Tuple<int, int> item) : base(36) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewOpenParenOfArgumentList(Tuple<int, int> item) => new OpenParenOfArgumentList(item);
        public sealed class OpenParenOfArgumentList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenParenOfArgumentList(Tuple<int, int> item) : base(37) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseParenOfArgumentList(Tuple<int, int> item) => new CloseParenOfArgumentList(item);
        public sealed class CloseParenOfArgumentList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseParenOfArgumentList(Tuple<int, int> item) : base(38) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCommaOfArgumentList(Tuple<int, int> item) => new CommaOfArgumentList(item);
        public sealed class CommaOfArgumentList : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CommaOfArgumentList(Tuple<int, int> item) : base(39) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewOpenBraceOfArrayInitializer(Tuple<int, int> item) => new OpenBraceOfArrayInitializer(item);
        public sealed class OpenBraceOfArrayInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenBraceOfArrayInitializer(Tuple<int, int> item) : base(40) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseBraceOfArrayInitializer(Tuple<int, int> item) => new CloseBraceOfArrayInitializer(item);
        public sealed class CloseBraceOfArrayInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseBraceOfArrayInitializer(Tuple<int, int> item) : base(41) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCommaOfArrayInitializer(Tuple<int, int> item) => new CommaOfArrayInitializer(item);
        public sealed class CommaOfArrayInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CommaOfArrayInitializer(Tuple<int, int> item) : base(42) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewOpenBraceOfCollectionInitializer(Tuple<int, int> item) => new OpenBraceOfCollectionInitializer(item);
        public sealed class OpenBraceOfCollectionInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenBraceOfCollectionInitializer(Tuple<int, int> item) : base(43) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseBraceOfCollectionInitializer(Tuple<int, int> item) => new CloseBraceOfCollectionInitializer(item);
        public sealed class CloseBraceOfCollectionInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseBraceOfCollectionInitializer(Tuple<int, int> item) : base(44) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCommaOfCollectionInitializer(Tuple<int, int> item) => new CommaOfCollectionInitializer(item);
        public sealed class CommaOfCollectionInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CommaOfCollectionInitializer(Tuple<int, int> item) : base(45) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewOpenBraceOfObjectInitializer(Tuple<int, int> item) => new OpenBraceOfObjectInitializer(item);
        public sealed class OpenBraceOfObjectInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal OpenBraceOfObjectInitializer(Tuple<int, int> item) : base(46) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCloseBraceOfObjectInitializer(Tuple<int, int> item) => new CloseBraceOfObjectInitializer(item);
        public sealed class CloseBraceOfObjectInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CloseBraceOfObjectInitializer(Tuple<int, int> item) : base(47) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind NewCommaOfObjectInitializer(Tuple<int, int> item) => new CommaOfObjectInitializer(item);
        public sealed class CommaOfObjectInitializer : TokenKind {
            internal readonly Tuple<int, int> item;
            internal CommaOfObjectInitializer(Tuple<int, int> item) : base(48) { this.item = item; }
            public Tuple<int, int> Item => item;
        }
        public static TokenKind DotOfMemberAccess { get; } = new Simple(49);
        public static TokenKind ArrowOfSimpleLambda { get; } = new Simple(50);
        public static TokenKind ArrowOfParenthesizedLambda { get; } = new Simple(51);
        public static TokenKind OpenBraceOfSimpleLambda { get; } = new Simple(52);
        public static TokenKind OpenBraceOfParenthesizedLambda { get; } = new Simple(53);
        public static TokenKind CloseBraceOfSimpleLambda { get; } = new Simple(54);
        public static TokenKind CloseBraceOfParenthesizedLambda { get; } = new Simple(55);
        public static TokenKind ArrowOfArrowExpression { get; } = new Simple(56);
        public static TokenKind LogicalNotOperator { get; } = new Simple(57);
    }
}
