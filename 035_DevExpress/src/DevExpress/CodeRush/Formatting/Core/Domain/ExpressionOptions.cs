namespace DevExpress.CodeRush.Formatting.Core {
    using System;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    // The expression options (F# records): what each rule of the options page sets. GetTriviaProviders
    // lists, for each token the rule is attached to, the trivia it asks for before and after the token
    // (a function of whether the line is long), whether that depends on the length (WrapIfLong), and the
    // item count the rule needs (list tolerance).

    internal static class TriviaProviders {
        internal static Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int> Create(TokenKind kind, SpacesKind lead, SpacesKind trail, WrapOption wrap, Tuple<AlignKind, int> align, int tolerance) {
            var trivia = FormattingDomainHelpers.getTrivia(lead, trail).Invoke(wrap).Invoke(align);
            return Tuple.Create(kind, trivia, wrap.IsWrapIfLong, tolerance);
        }
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class TernaryExpressionOptions {
        public TernaryExpressionOptions(WrapOption wrapQuestion, WrapOption wrapColon, Tuple<AlignKind, int> align) {
            WrapQuestion = wrapQuestion;
            WrapColon = wrapColon;
            Align = align;
        }
        public WrapOption WrapQuestion { get; }
        public WrapOption WrapColon { get; }
        public Tuple<AlignKind, int> Align { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.QuestionOfTernary, SpacesKind.Space, SpacesKind.Space, WrapQuestion, Align, 0),
                TriviaProviders.Create(TokenKind.ColonOfTernary, SpacesKind.Space, SpacesKind.Space, WrapColon, Align, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class QueryExpressionOptions {
        public QueryExpressionOptions(WrapOption wrapClauses, Tuple<AlignKind, int> align) {
            WrapClauses = wrapClauses;
            Align = align;
        }
        public WrapOption WrapClauses { get; }
        public Tuple<AlignKind, int> Align { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.WhereOfQuery, SpacesKind.Space, SpacesKind.Space, WrapClauses, Align, 0),
                TriviaProviders.Create(TokenKind.OrderByOfQuery, SpacesKind.Space, SpacesKind.Space, WrapClauses, Align, 0),
                TriviaProviders.Create(TokenKind.SelectOfQuery, SpacesKind.Space, SpacesKind.Space, WrapClauses, Align, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class BinaryExpressionOptions {
        public BinaryExpressionOptions(WrapOption wrapBinary, Tuple<AlignKind, int> align) {
            WrapBinary = wrapBinary;
            Align = align;
        }
        public WrapOption WrapBinary { get; }
        public Tuple<AlignKind, int> Align { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.PlusOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.MinusOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.MultiplyOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.DivideOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.ModuloOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.LeftShiftOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.RightShiftOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.BitwiseAndOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.BitwiseOrOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0),
                TriviaProviders.Create(TokenKind.ExclusiveOrOperator, SpacesKind.Space, SpacesKind.Space, WrapBinary, Align, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class AssignmentExpressionOptions {
        public AssignmentExpressionOptions(WrapOption wrapAssignment, Tuple<AlignKind, int> align) {
            WrapAssignment = wrapAssignment;
            Align = align;
        }
        public WrapOption WrapAssignment { get; }
        public Tuple<AlignKind, int> Align { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.AssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.AddAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.SubtractAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.MultiplyAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.DivideAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.ModuloAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.LeftShiftAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.RightShiftAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.AndAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.OrAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0),
                TriviaProviders.Create(TokenKind.ExclusiveOrAssignOperator, SpacesKind.Space, SpacesKind.Space, WrapAssignment, Align, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class LogicalExpressionOptions {
        public LogicalExpressionOptions(WrapOption wrapLogical, Tuple<AlignKind, int> align) {
            WrapLogical = wrapLogical;
            Align = align;
        }
        public WrapOption WrapLogical { get; }
        public Tuple<AlignKind, int> Align { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.LogicalOrOperator, SpacesKind.Space, SpacesKind.Space, WrapLogical, Align, 0),
                TriviaProviders.Create(TokenKind.LogicalAndOperator, SpacesKind.Space, SpacesKind.Space, WrapLogical, Align, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class DeclarationParameterListOptions {
        public DeclarationParameterListOptions(int paramCountTolerance, WrapOption wrapOpenParen, Tuple<AlignKind, int> alignOpenParen, WrapOption wrapParamSeparator, Tuple<AlignKind, int> alignParamSeparator) {
            ParamCountTolerance = paramCountTolerance;
            WrapOpenParen = wrapOpenParen;
            AlignOpenParen = alignOpenParen;
            WrapParamSeparator = wrapParamSeparator;
            AlignParamSeparator = alignParamSeparator;
        }
        public int ParamCountTolerance { get; }
        public WrapOption WrapOpenParen { get; }
        public Tuple<AlignKind, int> AlignOpenParen { get; }
        public WrapOption WrapParamSeparator { get; }
        public Tuple<AlignKind, int> AlignParamSeparator { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.NewOpenParenOfParameterList(Tuple.Create(ParamCountTolerance, 0)), SpacesKind.Ignore, SpacesKind.NoSpace, WrapOpenParen, AlignOpenParen, ParamCountTolerance),
                TriviaProviders.Create(TokenKind.NewOpenBracketOfParameterList(Tuple.Create(ParamCountTolerance, 0)), SpacesKind.Ignore, SpacesKind.NoSpace, WrapOpenParen, AlignOpenParen, ParamCountTolerance),
                TriviaProviders.Create(TokenKind.NewCommaOfParameterList(Tuple.Create(ParamCountTolerance, 0)), SpacesKind.NoSpace, SpacesKind.Space, WrapParamSeparator, AlignParamSeparator, ParamCountTolerance)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class InvocationArgumentListOptions {
        public InvocationArgumentListOptions(int argCountTolerance, WrapOption wrapOpenParen, Tuple<AlignKind, int> alignOpenParen, WrapOption wrapArgSeparator, Tuple<AlignKind, int> alignArgSeparator) {
            ArgCountTolerance = argCountTolerance;
            WrapOpenParen = wrapOpenParen;
            AlignOpenParen = alignOpenParen;
            WrapArgSeparator = wrapArgSeparator;
            AlignArgSeparator = alignArgSeparator;
        }
        public int ArgCountTolerance { get; }
        public WrapOption WrapOpenParen { get; }
        public Tuple<AlignKind, int> AlignOpenParen { get; }
        public WrapOption WrapArgSeparator { get; }
        public Tuple<AlignKind, int> AlignArgSeparator { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.NewOpenParenOfArgumentList(Tuple.Create(ArgCountTolerance, 0)), SpacesKind.Ignore, SpacesKind.NoSpace, WrapOpenParen, AlignOpenParen, ArgCountTolerance),
                TriviaProviders.Create(TokenKind.NewCommaOfArgumentList(Tuple.Create(ArgCountTolerance, 0)), SpacesKind.NoSpace, SpacesKind.Space, WrapArgSeparator, AlignArgSeparator, ArgCountTolerance)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class ChainedMethodCallsOptions {
        public ChainedMethodCallsOptions(WrapOption wrapDot, Tuple<AlignKind, int> alignDot) {
            WrapDot = wrapDot;
            AlignDot = alignDot;
        }
        public WrapOption WrapDot { get; }
        public Tuple<AlignKind, int> AlignDot { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.DotOfMemberAccess, SpacesKind.NoSpace, SpacesKind.NoSpace, WrapDot, AlignDot, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class LambdaExpressionOptions {
        public LambdaExpressionOptions(WrapOption wrapArrow, Tuple<AlignKind, int> alignArrow, WrapOption wrapOpenBrace, Tuple<AlignKind, int> alignOpenBrace, WrapOption wrapCloseBrace, Tuple<AlignKind, int> alignCloseBrace) {
            WrapArrow = wrapArrow;
            AlignArrow = alignArrow;
            WrapOpenBrace = wrapOpenBrace;
            AlignOpenBrace = alignOpenBrace;
            WrapCloseBrace = wrapCloseBrace;
            AlignCloseBrace = alignCloseBrace;
        }
        public WrapOption WrapArrow { get; }
        public Tuple<AlignKind, int> AlignArrow { get; }
        public WrapOption WrapOpenBrace { get; }
        public Tuple<AlignKind, int> AlignOpenBrace { get; }
        public WrapOption WrapCloseBrace { get; }
        public Tuple<AlignKind, int> AlignCloseBrace { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.ArrowOfSimpleLambda, SpacesKind.Space, SpacesKind.Space, WrapArrow, AlignArrow, 0),
                TriviaProviders.Create(TokenKind.ArrowOfParenthesizedLambda, SpacesKind.Space, SpacesKind.Space, WrapArrow, AlignArrow, 0),
                TriviaProviders.Create(TokenKind.OpenBraceOfSimpleLambda, SpacesKind.Space, SpacesKind.Space, WrapOpenBrace, AlignOpenBrace, 0),
                TriviaProviders.Create(TokenKind.OpenBraceOfParenthesizedLambda, SpacesKind.Space, SpacesKind.Space, WrapOpenBrace, AlignOpenBrace, 0),
                TriviaProviders.Create(TokenKind.CloseBraceOfSimpleLambda, SpacesKind.Space, SpacesKind.Ignore, WrapCloseBrace, AlignCloseBrace, 0),
                TriviaProviders.Create(TokenKind.CloseBraceOfParenthesizedLambda, SpacesKind.Space, SpacesKind.Ignore, WrapCloseBrace, AlignCloseBrace, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class ArrowExpressionOptions {
        public ArrowExpressionOptions(WrapOption wrapArrow, Tuple<AlignKind, int> alignArrow) {
            WrapArrow = wrapArrow;
            AlignArrow = alignArrow;
        }
        public WrapOption WrapArrow { get; }
        public Tuple<AlignKind, int> AlignArrow { get; }
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders =>
            ListModule.OfArray(new[] {
                TriviaProviders.Create(TokenKind.ArrowOfArrowExpression, SpacesKind.Space, SpacesKind.Space, WrapArrow, AlignArrow, 0)
            });
    }

    [Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class InitializerExpressionOptions {
        public InitializerExpressionOptions(int exprCountTolerance, WrapOption wrapOpenBrace, Tuple<AlignKind, int> alignOpenBrace, WrapOption wrapInitSeparator, Tuple<AlignKind, int> alignInitSeparator, WrapOption wrapCloseBrace, Tuple<AlignKind, int> alignCloseBrace) {
            ExprCountTolerance = exprCountTolerance;
            WrapOpenBrace = wrapOpenBrace;
            AlignOpenBrace = alignOpenBrace;
            WrapInitSeparator = wrapInitSeparator;
            AlignInitSeparator = alignInitSeparator;
            WrapCloseBrace = wrapCloseBrace;
            AlignCloseBrace = alignCloseBrace;
        }
        public int ExprCountTolerance { get; }
        public WrapOption WrapOpenBrace { get; }
        public Tuple<AlignKind, int> AlignOpenBrace { get; }
        public WrapOption WrapInitSeparator { get; }
        public Tuple<AlignKind, int> AlignInitSeparator { get; }
        public WrapOption WrapCloseBrace { get; }
        public Tuple<AlignKind, int> AlignCloseBrace { get; }
        /// <summary>The providers of one initializer kind: its open brace, separators and close brace.</summary>
        public FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders(FSharpFunc<Tuple<int, int>, TokenKind> openBrace, FSharpFunc<Tuple<int, int>, TokenKind> comma, FSharpFunc<Tuple<int, int>, TokenKind> closeBrace) {
            var count = Tuple.Create(ExprCountTolerance, 0);
            return ListModule.OfArray(new[] {
                TriviaProviders.Create(openBrace.Invoke(count), SpacesKind.Space, SpacesKind.Space, WrapOpenBrace, AlignOpenBrace, ExprCountTolerance),
                TriviaProviders.Create(comma.Invoke(count), SpacesKind.NoSpace, SpacesKind.Space, WrapInitSeparator, AlignInitSeparator, ExprCountTolerance),
                TriviaProviders.Create(closeBrace.Invoke(count), SpacesKind.Space, SpacesKind.Ignore, WrapCloseBrace, AlignCloseBrace, ExprCountTolerance)
            });
        }
    }

    /// <summary>One wrapping rule of the options page; tags as FormattingOptionVisitor dispatches them.</summary>
    [Serializable, CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class FormattingOption {
        internal FormattingOption(int tag) { Tag = tag; }
        public int Tag { get; }
        /// <summary>The trivia providers of the rule's options.</summary>
        public abstract FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders { get; }
        public static FormattingOption NewTernaryExpression(TernaryExpressionOptions item) => new TernaryExpression(item);
        public sealed class TernaryExpression : FormattingOption {
            internal readonly TernaryExpressionOptions item;
            internal TernaryExpression(TernaryExpressionOptions item) : base(0) { this.item = item; }
            public TernaryExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewQueryExpression(QueryExpressionOptions item) => new QueryExpression(item);
        public sealed class QueryExpression : FormattingOption {
            internal readonly QueryExpressionOptions item;
            internal QueryExpression(QueryExpressionOptions item) : base(1) { this.item = item; }
            public QueryExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewBinaryExpression(BinaryExpressionOptions item) => new BinaryExpression(item);
        public sealed class BinaryExpression : FormattingOption {
            internal readonly BinaryExpressionOptions item;
            internal BinaryExpression(BinaryExpressionOptions item) : base(2) { this.item = item; }
            public BinaryExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewAssignmentExpression(AssignmentExpressionOptions item) => new AssignmentExpression(item);
        public sealed class AssignmentExpression : FormattingOption {
            internal readonly AssignmentExpressionOptions item;
            internal AssignmentExpression(AssignmentExpressionOptions item) : base(3) { this.item = item; }
            public AssignmentExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewLogicalExpression(LogicalExpressionOptions item) => new LogicalExpression(item);
        public sealed class LogicalExpression : FormattingOption {
            internal readonly LogicalExpressionOptions item;
            internal LogicalExpression(LogicalExpressionOptions item) : base(4) { this.item = item; }
            public LogicalExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewDeclarationParameterList(DeclarationParameterListOptions item) => new DeclarationParameterList(item);
        public sealed class DeclarationParameterList : FormattingOption {
            internal readonly DeclarationParameterListOptions item;
            internal DeclarationParameterList(DeclarationParameterListOptions item) : base(5) { this.item = item; }
            public DeclarationParameterListOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewInvocationArgumentList(InvocationArgumentListOptions item) => new InvocationArgumentList(item);
        public sealed class InvocationArgumentList : FormattingOption {
            internal readonly InvocationArgumentListOptions item;
            internal InvocationArgumentList(InvocationArgumentListOptions item) : base(6) { this.item = item; }
            public InvocationArgumentListOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewArrayInitializer(InitializerExpressionOptions item) => new ArrayInitializer(item);
        public sealed class ArrayInitializer : FormattingOption {
            internal readonly InitializerExpressionOptions item;
            internal ArrayInitializer(InitializerExpressionOptions item) : base(7) { this.item = item; }
            public InitializerExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders(FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewOpenBraceOfArrayInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCommaOfArrayInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCloseBraceOfArrayInitializer));
        }
        public static FormattingOption NewCollectionInitializer(InitializerExpressionOptions item) => new CollectionInitializer(item);
        public sealed class CollectionInitializer : FormattingOption {
            internal readonly InitializerExpressionOptions item;
            internal CollectionInitializer(InitializerExpressionOptions item) : base(8) { this.item = item; }
            public InitializerExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders(FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewOpenBraceOfCollectionInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCommaOfCollectionInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCloseBraceOfCollectionInitializer));
        }
        public static FormattingOption NewObjectInitializer(InitializerExpressionOptions item) => new ObjectInitializer(item);
        public sealed class ObjectInitializer : FormattingOption {
            internal readonly InitializerExpressionOptions item;
            internal ObjectInitializer(InitializerExpressionOptions item) : base(9) { this.item = item; }
            public InitializerExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders(FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewOpenBraceOfObjectInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCommaOfObjectInitializer), FSharpFunc<Tuple<int, int>, TokenKind>.FromConverter(TokenKind.NewCloseBraceOfObjectInitializer));
        }
        public static FormattingOption NewChainedMethodCalls(ChainedMethodCallsOptions item) => new ChainedMethodCalls(item);
        public sealed class ChainedMethodCalls : FormattingOption {
            internal readonly ChainedMethodCallsOptions item;
            internal ChainedMethodCalls(ChainedMethodCallsOptions item) : base(10) { this.item = item; }
            public ChainedMethodCallsOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewLambdaExpression(LambdaExpressionOptions item) => new LambdaExpression(item);
        public sealed class LambdaExpression : FormattingOption {
            internal readonly LambdaExpressionOptions item;
            internal LambdaExpression(LambdaExpressionOptions item) : base(11) { this.item = item; }
            public LambdaExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
        public static FormattingOption NewArrowExpression(ArrowExpressionOptions item) => new ArrowExpression(item);
        public sealed class ArrowExpression : FormattingOption {
            internal readonly ArrowExpressionOptions item;
            internal ArrowExpression(ArrowExpressionOptions item) : base(12) { this.item = item; }
            public ArrowExpressionOptions Item => item;
            public override FSharpList<Tuple<TokenKind, FSharpFunc<bool, Tuple<FSharpList<UserTrivia>, FSharpList<UserTrivia>>>, bool, int>> GetTriviaProviders => item.GetTriviaProviders;
        }
    }
}
