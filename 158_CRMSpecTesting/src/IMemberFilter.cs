using Machine.Specifications.Model;
using DevExpress.CodeRush.Core;

namespace CR_MSpecTesting
{
  /// <summary>
  /// Filter for specifications, matched together with the context that declares them.
  /// </summary>
  public interface IMemberFilter : IFilter
  {
    /// <summary>
    /// Matches the specified context.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="specification">The specification.</param>
    bool Match(Context context, Specification specification);
  }
}
