/*
 * Extends the base run listener so each translated result first passes its captured console text
 * to the test listener; the constructor adds no state of its own.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using Machine.Specifications;
using Machine.Specifications.Model;
using Machine.Specifications.Runner;
using Machine.Specifications.Utility;

namespace CR_MSpecTesting
{
    internal class SpecificationRunListener05 : SpecificationRunListenerImpl
    {
        public SpecificationRunListener05(
          IUnitTestExecuteListener listener,
          string project,
          Dictionary<string, Context> dictionary) : base(listener, project, dictionary)
        {
        }
        public override TestResult TranslateTestResult(Result result)
        {
            // Error text goes out before standard output; null or empty strings are skipped, so
            // nothing empty is sent.
            if (!string.IsNullOrEmpty(result.ConsoleError))
            {
                Listener.ErrorOutput(result.ConsoleError);
            }

            if (!string.IsNullOrEmpty(result.ConsoleOut))
            {
                Listener.ConsoleOutput(result.ConsoleOut);
            }
            return base.TranslateTestResult(result);
        }

    }
}
