/*
 * Intra-text adornment flag: whether the text under it is hidden.
 */
namespace DevExpress.ZenmeRix.Adornments {
  public interface IIntraTextAdornment {
    bool HideText { get; }
  }
}
