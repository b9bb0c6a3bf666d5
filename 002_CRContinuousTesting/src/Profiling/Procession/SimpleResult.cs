using System.Collections.Generic;
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling.Procession
{
    /// <summary>
    /// Hit counts per point ID, in blocks of BLOCK_SIZE bytes indexed by ID (the profiler's result
    /// stream sends blocks of this size). It knows no tests.
    /// </summary>
    public class SimpleResult : IResult
    {
        public const int BLOCK_SIZE = 1024;
        readonly List<byte[]> points;

        public SimpleResult(List<byte[]> points)
        {
            this.points = points ?? new List<byte[]>();
        }
        public bool IsPointVisited(int id)
        {
            if (id < 0 || id / BLOCK_SIZE >= points.Count)
                return false;
            return points[id / BLOCK_SIZE][id % BLOCK_SIZE] != 0;
        }
        public List<int> GetPointTests(int id)
        {
            return null;
        }
    }
}
