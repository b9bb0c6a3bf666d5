/*
 * Coverage result that answers whether a point was visited and which tests reached it.
 */
using System.Collections.Generic;
namespace CR_ContinuousTesting.Core
{
    public interface IResult
    {
        bool IsPointVisited(int id);
        List<int> GetPointTests(int id);
    }
}
