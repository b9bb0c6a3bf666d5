/*
 * Supplies method searcher objects on request.
 */
namespace CR_ContinuousTesting.Core
{
    public interface IMethodInfoSearcherProvider
    {
        IMethodInfoSearcher CreateSearcher();
    }
}
