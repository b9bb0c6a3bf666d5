/*
 * Filter contracts: one matches a whole context, the other a specification inside a context.
 */
using Machine.Specifications.Model;
using Machine.Specifications.Runner;

namespace CR_MSpecTesting
{

  public interface ITypeFilter : IFilter
  {
    bool Match(Context context);
  }

  public interface IMemberFilter : IFilter
  {
    bool Match(Context context, Specification specification);
  }
}
