/*
 * Bundles the result of a fix lookup: the fix items that passed the availability check, plus the
 * unavailable reason of the last provider that failed it.
 */
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class CodeIssueAvailableFixesResult
    {
        private IEnumerable<CodeIssueFixItem> _Items;
        /// <summary>
        /// Null when every provider was available or none were checked.
        /// </summary>
        private object _LastUnavailableReason;

        public CodeIssueAvailableFixesResult(IEnumerable<CodeIssueFixItem> items, object lastUnavailableReason)
        {
            _Items = items;
            _LastUnavailableReason = lastUnavailableReason;
        }

        public IEnumerable<CodeIssueFixItem> Items
        {
            get
            {
                return _Items;
            }
        }

        public object LastUnavailableReason
        {
            get
            {
                return _LastUnavailableReason;
            }
        }
    }
}
