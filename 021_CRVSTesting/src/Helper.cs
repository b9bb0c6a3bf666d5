/*
 * Converts Visual Studio test elements and results into the DevExpress.CodeRush.Core.Testing
 * types. Names and namespaces are read by reflection from properties of the element's runtime
 * type, so elements without those properties yield null. Results go through GetTestStatus. A
 * failure message is parsed by a regex built from a real Assert.AreEqual failure, so expected and
 * actual values are found in the framework's own message layout. MarkedByIgnoreAttr finds the
 * test's type and method in a given assembly and checks them, and each enclosing type, for the
 * ignore attribute by name.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

using Microsoft.VisualStudio.TestTools.Execution;
using Microsoft.VisualStudio.TestTools.Common;
using DevExpress.CodeRush.Core.Testing;

using MSTestResult = Microsoft.VisualStudio.TestTools.Common.TestResult;
using TestResult = DevExpress.CodeRush.Core.Testing.TestResult;

namespace CR_VSTesting
{
    public class Helper
    {
        /// <summary>
        /// Set by GetAssertAreEqualRegex once a pattern is built from the framework, then reused.
        /// It stays null when the framework assembly can't be found.
        /// </summary>
        private static Regex _AssertAreEqualMessageRegex;


        public static NativeTestMethod GetNativeTestMethod(TestElement msTest)
        {
            return new NativeTestMethod(GetTypeFullName(msTest), msTest.Name) { NativeKey = GetNativeKey(msTest) };
        }

        public static string GetNativeKey(TestElement msTest)
        {
            if (msTest == null)
                return null;

            // The key is the string form of the element's Id.Id. The test-list filter uses it to
            // tell apart tests that share a type and name.
            return msTest.Id.Id.ToString();
        }

        public static string GetTestFullName(TestElement msTest)
        {
            string typeName = GetTypeFullName(msTest);
            if (string.IsNullOrEmpty(typeName))
                return null;

            return typeName + "." + msTest.Name;
        }

        public static string GetTypeFullName(TestElement msTest)
        {
            if (msTest == null)
                return null;

            // The property is looked up on the runtime type, so only element classes that declare
            // FullyQualifiedClassName give a name. Any other element gives null.
            PropertyInfo pi = msTest.GetType().GetProperty("FullyQualifiedClassName");
            if (pi == null)
                return null;

            return pi.GetValue(msTest, null) as string;
        }

        public static string GetNameSpaceFullName(TestElement msTest)
        {
            if (msTest == null)
                return null;

            PropertyInfo pi = msTest.GetType().GetProperty("Namespace");

            if (pi == null)
                return null;

            return pi.GetValue(msTest, null) as string;
        }

        private static bool HasIgnoreAttribute(object[] attributes)
        {
            if (attributes == null || attributes.Length == 0)
                return false;

            // Attributes are matched by full type name rather than by type, so no reference to the
            // unit test framework assembly is needed.
            const string attr = "Microsoft.VisualStudio.TestTools.UnitTesting.IgnoreAttribute";
            foreach (object ca in attributes)
            {
                if (string.Compare(ca.GetType().FullName, attr) == 0)
                    return true;
            }

            return false;
        }

        public static TestResult GetTestResult(MSTestResult msResult)
        {
            return GetTestResult(msResult, false);
        }

        public static TestResult GetTestResult(MSTestResult msResult, bool ignored)
        {
            if (msResult == null)
                return null;

            // ignored overrides the outcome. Only Fail and Error carry a message, stack trace and
            // parsed assert. NotRun, as for Aborted or Pending, falls through both branches and
            // gives a null result.
            TestStatus status = GetTestStatus(msResult.Outcome, ignored);

            TestResult result = null;
            if (status == TestStatus.Fail || status == TestStatus.Error)
            {
                string message = msResult.ErrorMessage;
                // GetTestStatus maps Timeout to Fail, so a timeout reaches here, and when its
                // error text is empty a fixed message is supplied.
                if (msResult.Outcome == TestOutcome.Timeout && string.IsNullOrEmpty(message))
                    message = "Test exceeded execution timeout period.";

                result = new TestResult(status, message);
                result.SetStackTrace(msResult.ErrorStackTrace);
                result.AssertResult = GetAssertResult(message);
            }
            else if (status == TestStatus.Pass || status == TestStatus.Warning || status == TestStatus.Ignored)
            {
                result = new TestResult(status);
            }

            if (result != null)
                result.Duration = msResult.Duration.TotalSeconds;

            return result;
        }

        private static Assembly GetUnitTestFrameworkAssembly()
        {
            try
            {
                // Only assemblies already loaded into the current AppDomain are searched, and
                // nothing is loaded here.
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly assembly in assemblies)
                {
                    if (assembly.GetName().Name == "Microsoft.VisualStudio.QualityTools.UnitTestFramework")
                        return assembly;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        private static MethodInfo GetAreEqualMethod()
        {
            Assembly assembly = GetUnitTestFrameworkAssembly();
            if (assembly == null)
                return null;

            try
            {
                Type type = assembly.GetType("Microsoft.VisualStudio.TestTools.UnitTesting.Assert");
                if (type == null)
                    return null;

                return type.GetMethod("AreEqual", new Type[] { typeof(object), typeof(object), typeof(string) });
            }
            catch
            {
                return null;
            }
        }

        private static Regex GetAssertAreEqualRegex()
        {
            if (_AssertAreEqualMessageRegex != null)
                return _AssertAreEqualMessageRegex;

            MethodInfo method = GetAreEqualMethod();
            if (method == null)
            {
                // Without the framework a fixed pattern is used. It is returned but not stored in
                // the field, so it is rebuilt on every call.
                return new Regex(@"((?<message>[\s\S]*)([\S]*)Expected[^:]*:\s*<(?<expected>[\s\S]*)>.([\s\S]*)Actual[^:]*:\s*<(?<actual>[\s\S]*)>.)", RegexOptions.IgnoreCase);
            }
            else
            {
                try
                {
                    // Passing two different group fragments as expected and actual makes AreEqual
                    // fail. Its failure message then holds the three fragments where the framework
                    // puts the values, and that message becomes the pattern. The message text is
                    // used as a regex as it stands, so its other characters are read as regex
                    // syntax. If no AssertFailedException comes back, the field stays null and
                    // null is returned.
                    method.Invoke(null, new object[] { "(?<expected>[\\s\\S]*)", "(?<actual>[\\s\\S]*)", "(?<message>[\\s\\S]*)" });
                }
                catch (Exception ex)
                {
                    TargetInvocationException invocationException = ex as TargetInvocationException;
                    if (invocationException != null && invocationException.InnerException != null && invocationException.InnerException.GetType().Name == "AssertFailedException")
                        _AssertAreEqualMessageRegex = new Regex(invocationException.InnerException.Message, RegexOptions.IgnoreCase);
                }
            }

            return _AssertAreEqualMessageRegex;
        }

        private static AssertResult GetAssertResult(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            Regex regex = GetAssertAreEqualRegex();
            if (regex == null)
                return null;
            // A message that isn't in the AreEqual layout gives no AssertResult. Otherwise each
            // named group's text fills the AssertResult.
            Match match = regex.Match(text);
            if (match == null || match.Success == false)
                return null;

            string expected = match.Result("${expected}");
            string actual = match.Result("${actual}");
            return new AssertResult(match.Result("${message}"), expected, actual);
        }


        public static TestStatus GetTestStatus(TestOutcome outcome, bool ignored)
        {
            if (ignored)
                return TestStatus.Ignored;

            // Completed and Passed map to Pass, PassedButRunAborted to Warning, and NotRunnable to
            // Ignored. Error, failure, timeout, inconclusive and warning outcomes map to Fail. All
            // the rest, including outcomes not listed, map to NotRun.
            switch (outcome)
            {
                case TestOutcome.Completed:
                    return TestStatus.Pass;
                case TestOutcome.Aborted:
                case TestOutcome.NotExecuted:
                case TestOutcome.Disconnected:
                case TestOutcome.InProgress:
                case TestOutcome.Pending:
                    return TestStatus.NotRun;
                case TestOutcome.Error:
                case TestOutcome.Failed:
                case TestOutcome.Timeout:
                case TestOutcome.Inconclusive:
                case TestOutcome.Warning:
                    return TestStatus.Fail;
                case TestOutcome.NotRunnable:
                    return TestStatus.Ignored;
                case TestOutcome.Passed:
                    return TestStatus.Pass;
                case TestOutcome.PassedButRunAborted:
                    return TestStatus.Warning;
                default:
                    return TestStatus.NotRun;
            }
        }

        public static bool MarkedByIgnoreAttr(TestElement msTest, Assembly assembly)
        {
            if (assembly == null || msTest == null)
                return false;

            string typeFullName = GetTypeFullName(msTest);

            if (string.IsNullOrEmpty(typeFullName))
                return false;

            System.Type type = assembly.GetType(typeFullName);

            if (type == null)
                return false;

            if (HasIgnoreAttribute(type.GetCustomAttributes(false)))
                return true;

            // The walk goes outward through each enclosing type, so an ignore attribute on an
            // outer class covers the tests in its nested classes.
            for (System.Type declaringType = type.DeclaringType; declaringType != null; declaringType = declaringType.DeclaringType)
            {
                if (HasIgnoreAttribute(declaringType.GetCustomAttributes(false)))
                    return true;
            }

            // GetMethod by name alone throws AmbiguousMatchException when the name is overloaded.
            // Attributes are read here, as above, without inheritance.
            System.Reflection.MethodInfo method = type.GetMethod(msTest.Name);

            if (method == null)
                return false;

            return HasIgnoreAttribute(method.GetCustomAttributes(false));
        }
    }
}
