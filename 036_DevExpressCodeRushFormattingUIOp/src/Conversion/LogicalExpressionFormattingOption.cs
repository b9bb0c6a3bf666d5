/*
 * Maps logical expression wrapping settings, one wrap value and one alignment, between core
 * LogicalExpressionOptions and editable [Option] properties. From converts the core values through
 * OptionsExt into the internal constructor, and To converts them back into a logical-expression
 * FormattingOption with its info.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class LogicalExpressionFormattingOption : WrappingOptionBase {
        public LogicalExpressionFormattingOption() {
        }

        internal LogicalExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapLogical, AlignOption align)
            : base(id, name, enabled) {
            WrapLogical = wrapLogical;
            Align = align;
        }

        [Option]
        public WrapOptionWithKind WrapLogical { get; set; }
        [Option]
        public AlignOption Align { get; set; }

        public static LogicalExpressionFormattingOption From(Core.FormattingOptionInfo info, Core.LogicalExpressionOptions options) {
            // Both values are converted from their core types before construction.
            return new LogicalExpressionFormattingOption(info.Id, info.Name, info.Enabled, options.WrapLogical.From(), options.Align.From());
        }

        public override Core.FormattingOptionWithInfo To() {
            // A null WrapLogical becomes NoWrap.
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Core.FormattingOption.NewLogicalExpression(new Core.LogicalExpressionOptions(WrapLogical.To(), Align.To())));
        }
    }
}
