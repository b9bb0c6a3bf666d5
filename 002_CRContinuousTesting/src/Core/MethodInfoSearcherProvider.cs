namespace CR_ContinuousTesting.Core
{
    /// <summary>Hands out a searcher over built assemblies and their symbols.</summary>
    public class MethodInfoSearcherProvider : IMethodInfoSearcherProvider
    {
        public IMethodInfoSearcher CreateSearcher()
        {
            return new MethodInfoSearcher();
        }
    }
}
