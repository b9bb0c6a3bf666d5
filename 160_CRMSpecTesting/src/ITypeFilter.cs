/*
 * Filter test applied to a whole context, without any specification.
 */
namespace CR_MSpecTesting
{
    public interface ITypeFilter: IFilter
    {
        bool Match(Machine.Specifications.Model.Context context);
    }
}
