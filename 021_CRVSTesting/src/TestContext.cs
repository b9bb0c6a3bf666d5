/*
 * Gives each test its own property dictionary and variable store, while the result sink and run
 * variables come from the run context it was built with.
 */
using System;
using System.Collections.Generic;

using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.Common;

namespace CR_VSTesting
{
    [Serializable]
    public class TestContext : ITestContext
    {
        IRunContext _RunContext;
        IDictionary<string, object> _Properties = new Dictionary<string, object>();
        IContextAccessor _TestContextVariables = new ContextAccessor();

        public TestContext(IRunContext runContext)
        {
            _RunContext = runContext;
        }

        #region ITestContext Members

        public IDictionary<string, object> Properties
        {
            get { return _Properties; }
        }

        public IResultSink ResultSink
        {
            // Read from the run context on every access, so a proxied run context answers these
            // through its Invoke.
            get { return _RunContext.ResultSink; }
        }

        public IContextAccessor RunContextVariables
        {
            get { return _RunContext.RunContextVariables; }
        }

        public IContextAccessor TestContextVariables
        {
            get { return _TestContextVariables; }
        }
        #endregion
    }
}
