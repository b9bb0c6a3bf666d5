/*
 * Builds a map from each point ID to the IDs of the tests whose execution visited it. A test
 * becomes active when a FunctionEnter arrives for a method whose ProfilingKey is in testKeys while
 * no test is active. Entries into nested functions are ignored. The active test ends on a leave or
 * throw carrying that same ID. Zero means "no active test", which is why Process ignores ID 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CR_ContinuousTesting.Core;

namespace CR_ContinuousTesting.Profiling.Procession {
    public class PointToTestsResultBuilder : IResultBuilder {
        private readonly IContinuousTestingService service;
        private readonly IEnumerable<string> testKeys;
        private readonly Dictionary<int, List<int>> dict;
        /// <summary>
        /// Zero means no test is running.
        /// </summary>
        int activeTestID;

        public PointToTestsResultBuilder(IContinuousTestingService service, IEnumerable<string> testKeys) {
            this.service = service;
            this.testKeys = testKeys;
            this.dict = new Dictionary<int, List<int>>();
            this.activeTestID = 0;
        }
        void FunctionEnter(int id) {
            // Only the outermost test counts; functions entered while a test is active, including
            // other tests, do not replace it.
            if(activeTestID != 0)
                return;

            var method = service.GetMethodByID(id);
            if(method == null)
                return;

            // Contains is a LINQ scan of testKeys, which is repeated on each entry while idle.
            if(testKeys.Contains(method.ProfilingKey))
                activeTestID = id;
        }
        void FunctionLeave(int id) {
            if(activeTestID == id)
                activeTestID = 0;
        }
        void ExceptionThrow(int id) {
            if(activeTestID == id)
                activeTestID = 0;
        }
        /// <summary>
        /// For example, if test 7 is active and point 3 is hit twice, dict[3] ends as [7]; the
        /// duplicate check keeps each test once per point.
        /// </summary>
        void VisitPoint(int id) {
            if(activeTestID == 0)
                return;

            List<int> hitTests;
            if(!dict.TryGetValue(id, out hitTests) || hitTests == null) {
                hitTests = new List<int>();
                dict.Add(id, hitTests);
            }

            if(!hitTests.Contains(activeTestID))
                hitTests.Add(activeTestID);
        }

        #region IResultBuilder Members
        public void Process(MaskedFunctionID maskedID) {
            if(maskedID.ID == 0)
                return;

            if(maskedID.Mask == DataMask.FunctionEnter) {
                FunctionEnter(maskedID.ID);
                return;
            }

            if(maskedID.Mask == DataMask.FunctionLeave) {
                FunctionLeave(maskedID.ID);
                return;
            }

            if(maskedID.Mask == DataMask.ExceptionThrow) {
                ExceptionThrow(maskedID.ID);
                return;
            }

            // A zero mask byte marks a point visit; masks other than the three checked above are
            // ignored.
            if((byte)maskedID.Mask == 0)
                VisitPoint(maskedID.ID);
        }

        /// <summary>
        /// Wraps the map accumulated so far.
        /// </summary>
        public IResult GetResult() {
            return new PointToTestsResult(dict);
        }
        #endregion
    }
}
