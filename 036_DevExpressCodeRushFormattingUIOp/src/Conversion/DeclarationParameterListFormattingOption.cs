/*
 * Carries a declaration parameter-list formatting rule as an options container. It holds a
 * parameter-count tolerance plus a wrap setting and an align setting for both the open paren and
 * the parameter separator. From unpacks DeclarationParameterListOptions into these five
 * properties, and To packs them back and pairs them with the rule's info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class DeclarationParameterListFormattingOption : WrappingOptionBase {
    public DeclarationParameterListFormattingOption() { }
    internal DeclarationParameterListFormattingOption(string id, string name, bool enabled, int paramCountTolerance, WrapOptionWithKind wrapOpenParen, AlignOption alignOpenParen, WrapOptionWithKind wrapParamSeparator, AlignOption alignParamSeparator) 
      : base(id, name, enabled) {
      // The tolerance is a plain int copied unchanged in both directions, while the four wrap and
      // align values pass through OptionsExt.
      ParamCountTolerance = paramCountTolerance;
      WrapOpenParen = wrapOpenParen;
      AlignOpenParen = alignOpenParen;
      WrapParamSeparator = wrapParamSeparator;
      AlignParamSeparator = alignParamSeparator;
    }
    [Option]
    public int ParamCountTolerance { get; set; }
    [Option]
    public WrapOptionWithKind WrapOpenParen { get; set; }
    [Option]
    public AlignOption AlignOpenParen { get; set; }
    [Option]
    public WrapOptionWithKind WrapParamSeparator { get; set; }
    [Option]
    public AlignOption AlignParamSeparator { get; set; }

    public static DeclarationParameterListFormattingOption From(FormattingOptionInfo info, DeclarationParameterListOptions options) {
      return new DeclarationParameterListFormattingOption(info.Id, info.Name, info.Enabled, 
        options.ParamCountTolerance, OptionsExt.From(options.WrapOpenParen), 
        OptionsExt.From(options.AlignOpenParen), OptionsExt.From(options.WrapParamSeparator),
        OptionsExt.From(options.AlignParamSeparator));
    }

    /// <summary>
    /// Passes the five values in the same order the internal constructor takes them: tolerance,
    /// open-paren wrap and align, then separator wrap and align.
    /// </summary>
    public override FormattingOptionWithInfo To() {
      return new FormattingOptionWithInfo(new FormattingOptionInfo(OptionName, ItemId, OptionEnabled), 
        FormattingOption.NewDeclarationParameterList(
          new DeclarationParameterListOptions(ParamCountTolerance, OptionsExt.To(WrapOpenParen), OptionsExt.To(AlignOpenParen),
            OptionsExt.To(WrapParamSeparator), OptionsExt.To(AlignParamSeparator))));
    }
  }
}
