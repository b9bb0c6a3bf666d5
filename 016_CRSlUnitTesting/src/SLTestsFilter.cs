/*
 * Filters tests by name, passing only names found in a stored list. The list is stored in the
 * stream as a count followed by that many names.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CR_SlUnitTesting
{
    public class SLTestsFilter : SLFilterBase
    {
        #region init
        private string[] _Tests;

        public SLTestsFilter() { }
        public SLTestsFilter(string[] tests) { _Tests = tests; }
        #endregion

        #region serialization
        /// <summary>
        /// Reads a count n and then n names; with n = 0 the list is empty, so Match then rejects
        /// every non-empty name.
        /// </summary>
        protected internal override void Deserialize(StreamReader reader)
        {
            int n = ReadInt32(reader);
            List<string> tests = new List<string>();
            for (int i = 0; i < n; i++) { tests.Add(ReadString(reader)); }
            _Tests = tests.ToArray();
        }

        /// <summary>
        /// Writes the base filter's data first, then the count and the names.
        /// </summary>
        protected internal override void Serialize(StreamWriter writer)
        {
            base.Serialize(writer);
            WriteInt32(writer, _Tests.Length);
            foreach (string t in _Tests) { WriteString(writer, t); }
        }
        #endregion

        #region methods
        /// <summary>
        /// A null, empty or non-string argument passes. Otherwise a name passes on an exact,
        /// case-sensitive match: with {"A","B"}, "B" passes and "C" fails.
        /// </summary>
        public override bool Match(object obj)
        {
            string test = obj as string;
            if (string.IsNullOrEmpty(test)) { return true; }

            foreach (string t in _Tests)
                if (string.Compare(t, test) == 0)
                {
                    return true;
                }
            return false;
        }
        #endregion

    }
}
