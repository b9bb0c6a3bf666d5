/*
 * Filter test applied to a specification paired with a context.
 */
namespace CR_MSpecTesting
{
    public interface IMemberFilter :IFilter
    {
        bool Match(Machine.Specifications.Model.Context context, Machine.Specifications.Model.Specification specification);
    }
}
