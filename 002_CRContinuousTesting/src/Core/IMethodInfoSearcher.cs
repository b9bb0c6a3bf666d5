/*
 * Finds the methods defined at a given path.
 */
using System.Collections.Generic;

namespace CR_ContinuousTesting.Core
{
    public interface IMethodInfoSearcher
    {
        IEnumerable<IMethodInfo> DiscoverMethods(string path);
    }
}
