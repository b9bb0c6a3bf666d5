/*
 * Stands in for a run context type through a transparent proxy that answers calls by method name.
 * It holds the result sink, a fresh ContextAccessor and a RunConfig built from the tests, and the
 * three matching property getters return them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;

using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.Common;

namespace CR_VSTesting
{
    public class RunContextProxy : RealProxy
    {
        IResultSink _ResultSink;
        IExecutionRunConfiguration _RunConfig;
        IContextAccessor _RunContextVariables;

        public RunContextProxy(IResultSink resultSink, TestRunConfiguration runConfiguration, List<TestElement> testElements, Type runContextType)
            : base(runContextType)
        {
            _RunContextVariables = new ContextAccessor();
            _ResultSink = resultSink;
            _RunConfig = new RunConfig(runConfiguration, testElements.ToArray());
        }

        public override IMessage Invoke(IMessage request)
        {
            if (request == null)
                return null;

            IMethodCallMessage msg = (IMethodCallMessage)request;
            string method = msg.MethodName;

            // Any other call, including a nameless one, returns with no out arguments and has no
            // effect here. The return value passed is the Type object for void.
            if (string.IsNullOrEmpty(method))
                return new ReturnMessage(typeof(void), new object[] { }, 0, msg.LogicalCallContext, msg);

            // Property reads arrive under their get_ accessor names, so each getter is matched by
            // that string.
            if (method == "get_RunConfig")
                return new ReturnMessage(_RunConfig, new object[] { }, 0, msg.LogicalCallContext, msg);

            if (method == "get_ResultSink")
                return new ReturnMessage(_ResultSink, new object[] { }, 0, msg.LogicalCallContext, msg);

            if (method == "get_RunContextVariables")
                return new ReturnMessage(_RunContextVariables, new object[] { }, 0, msg.LogicalCallContext, msg);

            return new ReturnMessage(typeof(void), new object[] { }, 0, msg.LogicalCallContext, msg);
        }
    }
}
