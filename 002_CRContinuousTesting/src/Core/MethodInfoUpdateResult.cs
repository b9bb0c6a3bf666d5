using System.Collections.Generic;
using System.Linq;

namespace CR_ContinuousTesting.Core
{
    /// <summary>
    /// What a discovery changed, by profiling key: the methods that are new, those gone, and those
    /// found again (the new copies).
    /// </summary>
    public class MethodInfoUpdateResult
    {
        public List<IMethodInfo> Added { get; private set; }
        public List<IMethodInfo> Removed { get; private set; }
        public List<IMethodInfo> Updated { get; private set; }

        /// <summary>Either list may be null (nothing before, or nothing left).</summary>
        public static MethodInfoUpdateResult Create(IEnumerable<IMethodInfo> oldMethods, IEnumerable<IMethodInfo> newMethods)
        {
            List<IMethodInfo> before = oldMethods == null ? new List<IMethodInfo>() : oldMethods.ToList();
            List<IMethodInfo> after = newMethods == null ? new List<IMethodInfo>() : newMethods.ToList();
            HashSet<string> oldKeys = new HashSet<string>(before.Select(m => m.ProfilingKey));
            HashSet<string> newKeys = new HashSet<string>(after.Select(m => m.ProfilingKey));
            return new MethodInfoUpdateResult
            {
                Added = after.Where(m => !oldKeys.Contains(m.ProfilingKey)).ToList(),
                Removed = before.Where(m => !newKeys.Contains(m.ProfilingKey)).ToList(),
                Updated = after.Where(m => oldKeys.Contains(m.ProfilingKey)).ToList()
            };
        }
    }
}
