using System.Collections.Generic;
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling.Procession
{
    /// <summary>The tests that reached each visited point (PointToTestsResultBuilder).</summary>
    public class PointToTestsResult : IResult
    {
        readonly Dictionary<int, List<int>> pointTests;

        public PointToTestsResult(Dictionary<int, List<int>> pointTests)
        {
            this.pointTests = pointTests ?? new Dictionary<int, List<int>>();
        }
        public bool IsPointVisited(int id)
        {
            return pointTests.ContainsKey(id);
        }
        /// <summary>Null for a point no test reached.</summary>
        public List<int> GetPointTests(int id)
        {
            List<int> tests;
            return pointTests.TryGetValue(id, out tests) ? tests : null;
        }
    }
}
