/*
 * Carries one chained-method-calls formatting rule as an options container, with a wrap setting
 * and an align setting for the dot. From converts them out of ChainedMethodCallsOptions through
 * OptionsExt.From and keeps the rule's id, name and enabled flag. To converts them back through
 * OptionsExt.To and wraps the result with rebuilt rule info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class ChainedMethodCallsFormattingOption : WrappingOptionBase {
    public ChainedMethodCallsFormattingOption() { }
    internal ChainedMethodCallsFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapDot, AlignOption alignDot) 
      : base(id, name, enabled) {
      WrapDot = wrapDot;
      AlignDot = alignDot;
    }
    [Option]
    public WrapOptionWithKind WrapDot { get; set; }
    [Option]
    public AlignOption AlignDot { get; set; }

    public static ChainedMethodCallsFormattingOption From(FormattingOptionInfo info, ChainedMethodCallsOptions options) {
      return new ChainedMethodCallsFormattingOption(info.Id, info.Name, info.Enabled, OptionsExt.From(options.WrapDot), OptionsExt.From(options.AlignDot));
    }

    public override FormattingOptionWithInfo To() {
      return new FormattingOptionWithInfo(new FormattingOptionInfo(OptionName, ItemId, OptionEnabled), FormattingOption.NewChainedMethodCalls(new ChainedMethodCallsOptions(OptionsExt.To(WrapDot), OptionsExt.To(AlignDot))));
    }
  }
}
