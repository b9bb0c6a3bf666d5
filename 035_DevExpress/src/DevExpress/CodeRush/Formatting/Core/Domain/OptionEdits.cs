namespace DevExpress.CodeRush.Formatting.Core {
    using System;

    // What the options page edits: each record gives a copy with one value changed (F#'s `{ r with ... }`),
    // a wrap option names its mode and changes its side, and each rule lists the alignments it offers.
    public sealed partial class TernaryExpressionOptions {
        public TernaryExpressionOptions WithWrapQuestion(WrapOption value) => new TernaryExpressionOptions(value, WrapColon, Align);
        public TernaryExpressionOptions WithWrapColon(WrapOption value) => new TernaryExpressionOptions(WrapQuestion, value, Align);
        public TernaryExpressionOptions WithAlign(Tuple<AlignKind, int> value) => new TernaryExpressionOptions(WrapQuestion, WrapColon, value);
    }
    public sealed partial class QueryExpressionOptions {
        public QueryExpressionOptions WithWrapClauses(WrapOption value) => new QueryExpressionOptions(value, Align);
        public QueryExpressionOptions WithAlign(Tuple<AlignKind, int> value) => new QueryExpressionOptions(WrapClauses, value);
    }
    public sealed partial class BinaryExpressionOptions {
        public BinaryExpressionOptions WithWrapBinary(WrapOption value) => new BinaryExpressionOptions(value, Align);
        public BinaryExpressionOptions WithAlign(Tuple<AlignKind, int> value) => new BinaryExpressionOptions(WrapBinary, value);
    }
    public sealed partial class AssignmentExpressionOptions {
        public AssignmentExpressionOptions WithWrapAssignment(WrapOption value) => new AssignmentExpressionOptions(value, Align);
        public AssignmentExpressionOptions WithAlign(Tuple<AlignKind, int> value) => new AssignmentExpressionOptions(WrapAssignment, value);
    }
    public sealed partial class LogicalExpressionOptions {
        public LogicalExpressionOptions WithWrapLogical(WrapOption value) => new LogicalExpressionOptions(value, Align);
        public LogicalExpressionOptions WithAlign(Tuple<AlignKind, int> value) => new LogicalExpressionOptions(WrapLogical, value);
    }
    public sealed partial class DeclarationParameterListOptions {
        public DeclarationParameterListOptions WithParamCountTolerance(int value) => new DeclarationParameterListOptions(value, WrapOpenParen, AlignOpenParen, WrapParamSeparator, AlignParamSeparator);
        public DeclarationParameterListOptions WithWrapOpenParen(WrapOption value) => new DeclarationParameterListOptions(ParamCountTolerance, value, AlignOpenParen, WrapParamSeparator, AlignParamSeparator);
        public DeclarationParameterListOptions WithAlignOpenParen(Tuple<AlignKind, int> value) => new DeclarationParameterListOptions(ParamCountTolerance, WrapOpenParen, value, WrapParamSeparator, AlignParamSeparator);
        public DeclarationParameterListOptions WithWrapParamSeparator(WrapOption value) => new DeclarationParameterListOptions(ParamCountTolerance, WrapOpenParen, AlignOpenParen, value, AlignParamSeparator);
        public DeclarationParameterListOptions WithAlignParamSeparator(Tuple<AlignKind, int> value) => new DeclarationParameterListOptions(ParamCountTolerance, WrapOpenParen, AlignOpenParen, WrapParamSeparator, value);
    }
    public sealed partial class InvocationArgumentListOptions {
        public InvocationArgumentListOptions WithArgCountTolerance(int value) => new InvocationArgumentListOptions(value, WrapOpenParen, AlignOpenParen, WrapArgSeparator, AlignArgSeparator);
        public InvocationArgumentListOptions WithWrapOpenParen(WrapOption value) => new InvocationArgumentListOptions(ArgCountTolerance, value, AlignOpenParen, WrapArgSeparator, AlignArgSeparator);
        public InvocationArgumentListOptions WithAlignOpenParen(Tuple<AlignKind, int> value) => new InvocationArgumentListOptions(ArgCountTolerance, WrapOpenParen, value, WrapArgSeparator, AlignArgSeparator);
        public InvocationArgumentListOptions WithWrapArgSeparator(WrapOption value) => new InvocationArgumentListOptions(ArgCountTolerance, WrapOpenParen, AlignOpenParen, value, AlignArgSeparator);
        public InvocationArgumentListOptions WithAlignArgSeparator(Tuple<AlignKind, int> value) => new InvocationArgumentListOptions(ArgCountTolerance, WrapOpenParen, AlignOpenParen, WrapArgSeparator, value);
    }
    public sealed partial class ChainedMethodCallsOptions {
        public ChainedMethodCallsOptions WithWrapDot(WrapOption value) => new ChainedMethodCallsOptions(value, AlignDot);
        public ChainedMethodCallsOptions WithAlignDot(Tuple<AlignKind, int> value) => new ChainedMethodCallsOptions(WrapDot, value);
    }
    public sealed partial class LambdaExpressionOptions {
        public LambdaExpressionOptions WithWrapArrow(WrapOption value) => new LambdaExpressionOptions(value, AlignArrow, WrapOpenBrace, AlignOpenBrace, WrapCloseBrace, AlignCloseBrace);
        public LambdaExpressionOptions WithAlignArrow(Tuple<AlignKind, int> value) => new LambdaExpressionOptions(WrapArrow, value, WrapOpenBrace, AlignOpenBrace, WrapCloseBrace, AlignCloseBrace);
        public LambdaExpressionOptions WithWrapOpenBrace(WrapOption value) => new LambdaExpressionOptions(WrapArrow, AlignArrow, value, AlignOpenBrace, WrapCloseBrace, AlignCloseBrace);
        public LambdaExpressionOptions WithAlignOpenBrace(Tuple<AlignKind, int> value) => new LambdaExpressionOptions(WrapArrow, AlignArrow, WrapOpenBrace, value, WrapCloseBrace, AlignCloseBrace);
        public LambdaExpressionOptions WithWrapCloseBrace(WrapOption value) => new LambdaExpressionOptions(WrapArrow, AlignArrow, WrapOpenBrace, AlignOpenBrace, value, AlignCloseBrace);
        public LambdaExpressionOptions WithAlignCloseBrace(Tuple<AlignKind, int> value) => new LambdaExpressionOptions(WrapArrow, AlignArrow, WrapOpenBrace, AlignOpenBrace, WrapCloseBrace, value);
    }
    public sealed partial class ArrowExpressionOptions {
        public ArrowExpressionOptions WithWrapArrow(WrapOption value) => new ArrowExpressionOptions(value, AlignArrow);
        public ArrowExpressionOptions WithAlignArrow(Tuple<AlignKind, int> value) => new ArrowExpressionOptions(WrapArrow, value);
    }
    public sealed partial class InitializerExpressionOptions {
        public InitializerExpressionOptions WithExprCountTolerance(int value) => new InitializerExpressionOptions(value, WrapOpenBrace, AlignOpenBrace, WrapInitSeparator, AlignInitSeparator, WrapCloseBrace, AlignCloseBrace);
        public InitializerExpressionOptions WithWrapOpenBrace(WrapOption value) => new InitializerExpressionOptions(ExprCountTolerance, value, AlignOpenBrace, WrapInitSeparator, AlignInitSeparator, WrapCloseBrace, AlignCloseBrace);
        public InitializerExpressionOptions WithAlignOpenBrace(Tuple<AlignKind, int> value) => new InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace, value, WrapInitSeparator, AlignInitSeparator, WrapCloseBrace, AlignCloseBrace);
        public InitializerExpressionOptions WithWrapInitSeparator(WrapOption value) => new InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace, AlignOpenBrace, value, AlignInitSeparator, WrapCloseBrace, AlignCloseBrace);
        public InitializerExpressionOptions WithAlignInitSeparator(Tuple<AlignKind, int> value) => new InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace, AlignOpenBrace, WrapInitSeparator, value, WrapCloseBrace, AlignCloseBrace);
        public InitializerExpressionOptions WithWrapCloseBrace(WrapOption value) => new InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace, AlignOpenBrace, WrapInitSeparator, AlignInitSeparator, value, AlignCloseBrace);
        public InitializerExpressionOptions WithAlignCloseBrace(Tuple<AlignKind, int> value) => new InitializerExpressionOptions(ExprCountTolerance, WrapOpenBrace, AlignOpenBrace, WrapInitSeparator, AlignInitSeparator, WrapCloseBrace, value);
    }
    public sealed partial class FormattingOptionInfo {
        public FormattingOptionInfo WithEnabled(bool enabled) => new FormattingOptionInfo(Name, Id, enabled);
    }

    public abstract partial class WrapOption {
        /// <summary>The wrap mode's name, whichever side it breaks on.</summary>
        public string DisplayName => IsNoWrap ? "Do not wrap" : IsWrapIfLong ? "Wrap if long" : "Wrap always";
        public bool IsKind(WrapKind kind) {
            switch (this) {
                case WrapIfLong w: return w.item == kind;
                case Wrap w: return w.item == kind;
                default: return kind == WrapKind.WrapBefore;
            }
        }
        /// <summary>The same mode breaking on the other side; NoWrap has no side and stays.</summary>
        public WrapOption WithKind(WrapKind kind) => IsWrapIfLong ? NewWrapIfLong(kind) : IsWrap ? NewWrap(kind) : this;
    }

    public abstract partial class FormattingOption {
        static readonly AlignKind[] ExpressionAligns = { AlignKind.WithExpression, AlignKind.WithStatement };
        static readonly AlignKind[] ListItemAligns = { AlignKind.WithFirstListItem, AlignKind.WithExpression, AlignKind.WithStatement };
        static readonly AlignKind[] DeclarationAligns = { AlignKind.WithDeclaration, AlignKind.WithDeclarationName };
        /// <summary>For each alignment the rule has, in the order of its options, the kinds it may take.</summary>
        public AlignKind[][] GetPossibleAligns() {
            switch (Tag) {
                case 5: return new[] { DeclarationAligns, new[] { AlignKind.WithFirstListItem, AlignKind.WithDeclaration, AlignKind.WithDeclarationName } };
                case 6: return new[] { ExpressionAligns, ListItemAligns };
                case 7:
                case 8:
                case 9: return new[] { ExpressionAligns, ListItemAligns, ExpressionAligns };
                case 11: return new[] { ExpressionAligns, ExpressionAligns, ExpressionAligns };
                case 12: return new[] { new[] { AlignKind.WithDeclaration, AlignKind.WithDeclarationName, AlignKind.WithStatement } };
                default: return new[] { ExpressionAligns };
            }
        }
    }
}
