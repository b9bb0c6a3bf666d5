/*
 * Converts query expression settings, a clause wrap value and an alignment, between core
 * QueryExpressionOptions and editable [Option] properties. From converts the core values through
 * OptionsExt into the internal constructor, and To reverses the mapping into a query-expression
 * FormattingOption with its FormattingOptionInfo.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public class QueryExpressionFormattingOption : WrappingOptionBase {
        public QueryExpressionFormattingOption() {
        }

        internal QueryExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapClauses, AlignOption align)
            : base(id, name, enabled) {
            WrapClauses = wrapClauses;
            Align = align;
        }

        [Option]
        public WrapOptionWithKind WrapClauses { get; set; }
        [Option]
        public AlignOption Align { get; set; }

        public static QueryExpressionFormattingOption From(Core.FormattingOptionInfo info, Core.QueryExpressionOptions options) {
            // Both values are converted before the internal constructor stores them.
            return new QueryExpressionFormattingOption(info.Id, info.Name, info.Enabled, options.WrapClauses.From(), options.Align.From());
        }

        public override Core.FormattingOptionWithInfo To() {
            // A null WrapClauses becomes NoWrap.
            return new Core.FormattingOptionWithInfo(new Core.FormattingOptionInfo(OptionName, ItemId, OptionEnabled), Core.FormattingOption.NewQueryExpression(new Core.QueryExpressionOptions(WrapClauses.To(), Align.To())));
        }
    }
}
