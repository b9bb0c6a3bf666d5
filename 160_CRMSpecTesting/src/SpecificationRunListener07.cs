/*
 * Extends the run listener so that console and error output produced during a run is captured and
 * reported through the unit-test listener. Both writers start redirecting when they are
 * constructed. After each specification, context and assembly finishes, the captured text is
 * flushed and the buffers are reset. Dispose restores the original streams.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using Machine.Specifications.Model;
using Machine.Specifications.Runner;
using System;

namespace CR_MSpecTesting
{
    internal class SpecificationRunListener07 : SpecificationRunListenerImpl, IDisposable
    {
        private ErrorOutputWritter errorOutputWritter;
        private ConsoleOutputWritter consoleOutputWritter;

        public SpecificationRunListener07(IUnitTestExecuteListener listener, string project, Dictionary<string, Context> dictionary) : base(listener, project, dictionary)
        {
            // Creating the writers redirects Console.Error and Console.Out immediately, so
            // redirection lasts from construction until Dispose.
            errorOutputWritter = new ErrorOutputWritter(listener);
            consoleOutputWritter = new ConsoleOutputWritter(listener);
        }

        public void Dispose()
        {
            if(errorOutputWritter != null)
            {
                errorOutputWritter.Dispose();
                errorOutputWritter = null;
            }
            if(consoleOutputWritter != null)
            {
                consoleOutputWritter.Dispose();
                consoleOutputWritter = null;
            }
        }

        private void FlushOutput()
        {
            // Error text is reported before console text within each flush.
            errorOutputWritter.FlushOutput();
            consoleOutputWritter.FlushOutput();
        }

        public override void OnSpecificationEnd(Machine.Specifications.Runner.SpecificationInfo specificationInfo, Machine.Specifications.Result result)
        {
            // The base handling runs first; then the text written since the previous flush is
            // reported.
            base.OnSpecificationEnd(specificationInfo, result);
            FlushOutput();
        }

        public override void OnAssemblyEnd(Machine.Specifications.Runner.AssemblyInfo assembly)
        {
            base.OnAssemblyEnd(assembly);
            FlushOutput();
        }

        public override void OnContextEnd(ContextInfo context)
        {
            base.OnContextEnd(context);
            FlushOutput();
        }
    }
}
