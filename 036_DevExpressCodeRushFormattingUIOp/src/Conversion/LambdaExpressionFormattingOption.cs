/*
 * Converts lambda expression wrapping settings between core LambdaExpressionOptions and editable
 * [Option] properties. The static From reads the arrow, open-brace and close-brace wrap and align
 * values, converts each one through OptionsExt and calls the internal constructor. To performs the
 * reverse mapping and produces a lambda-expression FormattingOption with its FormattingOptionInfo.
 * Both directions use the same fixed order of six values.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class LambdaExpressionFormattingOption : WrappingOptionBase {
        public LambdaExpressionFormattingOption() {
        }

        internal LambdaExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapArrow, AlignOption alignArrow, WrapOptionWithKind wrapOpenBrace, AlignOption alignOpenBrace, WrapOptionWithKind wrapCloseBrace, AlignOption alignCloseBrace)
            : base(id, name, enabled) {
            WrapArrow = wrapArrow;
            // The arrow's alignment is stored in the property named Align. From fills it from
            // AlignArrow, and To writes it back in that same position.
            Align = alignArrow;
            WrapOpenBrace = wrapOpenBrace;
            AlignOpenBrace = alignOpenBrace;
            WrapCloseBrace = wrapCloseBrace;
            AlignCloseBrace = alignCloseBrace;
        }

        [Option]
        public WrapOptionWithKind WrapArrow { get; set; }
        [Option]
        public AlignOption Align { get; set; }

        [Option]
        public WrapOptionWithKind WrapOpenBrace { get; set; }
        [Option]
        public AlignOption AlignOpenBrace { get; set; }

        [Option]
        public WrapOptionWithKind WrapCloseBrace { get; set; }
        [Option]
        public AlignOption AlignCloseBrace { get; set; }

        public static LambdaExpressionFormattingOption From(Core.FormattingOptionInfo info, Core.LambdaExpressionOptions options) {
            // The parameter order here must match the internal constructor: arrow wrap, arrow
            // align, then open brace, then close brace.
            return new LambdaExpressionFormattingOption(info.Id, info.Name, info.Enabled, options.WrapArrow.From(), options.AlignArrow.From(), options.WrapOpenBrace.From(), options.AlignOpenBrace.From(), options.WrapCloseBrace.From(), options.AlignCloseBrace.From());
        }

        public override Core.FormattingOptionWithInfo To() {
            // Align is passed second, where LambdaExpressionOptions expects the arrow alignment.
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Core.FormattingOption.NewLambdaExpression(new Core.LambdaExpressionOptions(WrapArrow.To(), Align.To(), WrapOpenBrace.To(), AlignOpenBrace.To(), WrapCloseBrace.To(), AlignCloseBrace.To())));
        }
    }
}
