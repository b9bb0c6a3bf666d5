using DevExpress.CodeRush.Core;
using Machine.Specifications.Model;

namespace CR_MSpecTesting
{
  /// <summary>
  /// Filter that chooses which contexts run, judged on the context alone.
  /// </summary>
  public interface ITypeFilter : IFilter
  {
    /// <summary>
    /// Matches the specified context.
    /// </summary>
    /// <param name="context">The context.</param>
    bool Match(Context context);
  }
}
