/*
 * Carries one arrow-expression formatting rule as an options container. From takes a rule's info
 * and its ArrowExpressionOptions and converts WrapArrow and AlignArrow through OptionsExt.From. To
 * goes the other way: it rebuilds the rule info from the inherited name, id and enabled properties
 * and converts both settings back through OptionsExt.To.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class ArrowExpressionFormattingOption : WrappingOptionBase {
    public ArrowExpressionFormattingOption() { }
    internal ArrowExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapArrow, AlignOption alignArrow)
      : base(id, name, enabled) {
      WrapArrow = wrapArrow;
      AlignArrow = alignArrow;
    }
    [Option]
    public WrapOptionWithKind WrapArrow { get; set; }
    [Option]
    public AlignOption AlignArrow { get; set; }

    public static ArrowExpressionFormattingOption From(FormattingOptionInfo info, ArrowExpressionOptions options) {
      return new ArrowExpressionFormattingOption(info.Id, info.Name, info.Enabled, OptionsExt.From(options.WrapArrow), OptionsExt.From(options.AlignArrow));
    }

    public override FormattingOptionWithInfo To() {
      return new FormattingOptionWithInfo(new FormattingOptionInfo(OptionName, ItemId, OptionEnabled), FormattingOption.NewArrowExpression(new ArrowExpressionOptions(OptionsExt.To(WrapArrow), OptionsExt.To(AlignArrow))));
    }
  }
}
