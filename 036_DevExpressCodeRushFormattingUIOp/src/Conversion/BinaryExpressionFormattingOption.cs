/*
 * Carries one binary-expression formatting rule as an options container, holding a wrap setting
 * and an align setting. From fills them from BinaryExpressionOptions through OptionsExt.From,
 * along with the rule's id, name and enabled flag. To converts both back through OptionsExt.To and
 * pairs the rebuilt options with info made from the inherited properties.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class BinaryExpressionFormattingOption : WrappingOptionBase {
    public BinaryExpressionFormattingOption() { }
    internal BinaryExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapBinary, AlignOption align) 
      : base(id, name, enabled) {
      WrapBinary = wrapBinary;
      Align = align;
    }
    [Option]
    public WrapOptionWithKind WrapBinary { get; set; }
    [Option]
    public AlignOption Align { get; set; }

    public static BinaryExpressionFormattingOption From(FormattingOptionInfo info, BinaryExpressionOptions options) {
      return new BinaryExpressionFormattingOption(info.Id, info.Name, info.Enabled, OptionsExt.From(options.WrapBinary), OptionsExt.From(options.Align));
    }

    public override FormattingOptionWithInfo To() {
      return new FormattingOptionWithInfo(new FormattingOptionInfo(OptionName, ItemId, OptionEnabled), FormattingOption.NewBinaryExpression(new BinaryExpressionOptions(OptionsExt.To(WrapBinary), OptionsExt.To(Align))));
    }
  }
}
