/*
 * Abstract base for a formatting rule's id, name and enabled flag. The protected constructor sets
 * all three, and the parameterless one leaves them at their defaults.
 */
namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using System;
  using DevExpress.CodeRush.Platform.Options;
  public abstract class FormattingOptionBase : OptionsContainer {
    public FormattingOptionBase() { }
    protected FormattingOptionBase(string id, string name, bool enabled) {
      ItemId = id;
      OptionName = name;
      OptionEnabled = enabled;
    }
    /// <summary>The rule's id (its FormattingOptionInfo.Id).</summary>
    public String ItemId { get; set; }
    /// <summary>
    /// Of the three properties, only this one and OptionEnabled carry [Option].
    /// </summary>
    [Option]
    public String OptionName { get; set; }
    [Option]
    public Boolean OptionEnabled { get; set; }
  }
}
