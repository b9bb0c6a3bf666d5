/*
 * Anything whose progress can be read as a double percentage.
 */
namespace DevExpress.ZenmeRix.Achievements {
  public interface IHasProgress {
    double ProgressPercent { get; }
  }
}
