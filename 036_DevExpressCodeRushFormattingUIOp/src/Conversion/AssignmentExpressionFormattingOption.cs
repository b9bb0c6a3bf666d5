/*
 * Carries one assignment-expression formatting rule as an options container. From copies a rule's
 * id, name and enabled flag and converts WrapAssignment and Align through OptionsExt.From. To
 * reverses this, building a FormattingOptionWithInfo from the inherited name, id and enabled
 * properties and the two settings converted back through OptionsExt.To.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class AssignmentExpressionFormattingOption : WrappingOptionBase {
    public AssignmentExpressionFormattingOption() { }
    internal AssignmentExpressionFormattingOption(string id, string name, bool enabled, WrapOptionWithKind wrapAssignment, AlignOption align) 
      : base(id, name, enabled) {
      WrapAssignment = wrapAssignment;
      Align = align;
    }
    [Option]
    public WrapOptionWithKind WrapAssignment { get; set; }
    [Option]
    public AlignOption Align { get; set; }

    /// <summary>
    /// Public way to build from core options, since the constructor it calls is internal.
    /// </summary>
    public static AssignmentExpressionFormattingOption From(FormattingOptionInfo info, AssignmentExpressionOptions options) {
      return new AssignmentExpressionFormattingOption(info.Id, info.Name, info.Enabled, OptionsExt.From(options.WrapAssignment), OptionsExt.From(options.Align));
    }

    public override FormattingOptionWithInfo To() {
      return new FormattingOptionWithInfo(new FormattingOptionInfo(OptionName, ItemId, OptionEnabled), FormattingOption.NewAssignmentExpression(new AssignmentExpressionOptions(OptionsExt.To(WrapAssignment), OptionsExt.To(Align))));
    }
  }
}
