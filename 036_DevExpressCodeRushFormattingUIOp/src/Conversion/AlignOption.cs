/*
 * Pairs an alignment kind with a count as two [Option] properties, which the two-argument
 * constructor sets together.
 */
namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
  using DevExpress.CodeRush.Platform.Options;
  public class AlignOption : OptionsContainer {
    public AlignOption() { }
    public AlignOption(AlignKind kind, int count)
      : this() {
      Kind = kind;
      Count = count;
    }
    [Option]
    public AlignKind Kind { get; set; }
    [Option]
    public int Count { get; set; }
  }
}
