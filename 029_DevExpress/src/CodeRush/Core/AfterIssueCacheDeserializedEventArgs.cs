/*
 * Carries the code issues restored when an issue cache is deserialized, stored exactly as passed
 * in and exposed read-only to event handlers.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    public class AfterIssueCacheDeserializedEventArgs : EventArgs
    {
        private IEnumerable<CodeIssue> _CodeIssues;

        public AfterIssueCacheDeserializedEventArgs(IEnumerable<CodeIssue> issues)
        {
            _CodeIssues = issues;
        }

        public IEnumerable<CodeIssue> CodeIssues
        {
            get { return _CodeIssues; }
        }
    }

}
