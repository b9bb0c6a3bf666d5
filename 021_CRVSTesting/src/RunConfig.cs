/*
 * Gives the execution engine the test elements to run and a new TestRun that carries the given run
 * configuration.
 */
using System;

using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.Common;

namespace CR_VSTesting
{
    public class RunConfig : IExecutionRunConfiguration
    {
        ITestElement[] _TestElements;
        TestRun _TestRun;

        public RunConfig(TestRunConfiguration runConfiguration, ITestElement[] testElements)
        {
            _TestElements = testElements;
            // The nonPublic flag lets Activator use TestRun's parameterless constructor even when
            // it isn't public.
            _TestRun = (TestRun)Activator.CreateInstance(typeof(TestRun), true);
            _TestRun.RunConfiguration = runConfiguration;
        }

        #region IExecutionRunConfiguration Members

        public ITestElement[] TestElements
        {
            get { return _TestElements; }
        }

        public TestRun TestRun
        {
            get { return _TestRun; }
        }
        #endregion
    }
}
