/*
 * Converts ternary expression settings, separate wrap values for the question mark and the colon
 * plus one shared alignment, between core TernaryExpressionOptions and editable [Option]
 * properties. From converts each core value through OptionsExt, and To rebuilds the core options
 * in the same order inside a ternary-expression FormattingOption.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class TernaryExpressionFormattingOption : WrappingOptionBase {
        public TernaryExpressionFormattingOption() {
        }

        internal TernaryExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapQuestion, WrapOptionWithKind wrapColon, AlignOption align)
            : base(id, name, enabled) {
            WrapQuestion = wrapQuestion;
            WrapColon = wrapColon;
            Align = align;
        }

        [Option]
        public WrapOptionWithKind WrapQuestion { get; set; }
        [Option]
        public WrapOptionWithKind WrapColon { get; set; }
        [Option]
        public AlignOption Align { get; set; }

        public static TernaryExpressionFormattingOption From(Core.FormattingOptionInfo info, Core.TernaryExpressionOptions options) {
            // The question-mark wrap comes before the colon wrap, matching the constructor's
            // parameter order.
            return new TernaryExpressionFormattingOption(info.Id, info.Name, info.Enabled, options.WrapQuestion.From(), options.WrapColon.From(), options.Align.From());
        }

        public override Core.FormattingOptionWithInfo To() {
            // A null wrap value on either side becomes NoWrap.
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Core.FormattingOption.NewTernaryExpression(new Core.TernaryExpressionOptions(WrapQuestion.To(), WrapColon.To(), Align.To())));
        }
    }
}
