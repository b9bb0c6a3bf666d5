/*
 * Reads data out of platform TestCase and TestResult objects and converts it into CodeRush test
 * types. Type, name, namespace, key and category values come from TestCase properties and the
 * fully qualified name, and the filters and the executor both use them. Results are mapped by
 * outcome, and a failed assertion's message is parsed into expected and actual values. The regex
 * for that parsing is built by making the loaded unit test framework fail its own AreEqual call,
 * so the pattern follows the framework's message format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core.Testing;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using TestResult = DevExpress.CodeRush.Core.Testing.TestResult;

namespace CR_VSTesting
{
  public class Helper
  {

    /// <summary>
    /// Only Passed, Failed and Ignored come out of GetTestStatus with a result object. NotExecuted
    /// falls through both branches, so the method returns null for that outcome. Duration is stored
    /// in seconds.
    /// </summary>
    public static TestResult GetTestResult(Microsoft.VisualStudio.TestPlatform.ObjectModel.TestResult msResult)
    {
      if (msResult == null)
        return null;

      //Convert status
      TestStatus status = GetTestStatus(msResult.Outcome);
      TestResult dxResult = null;
      if (status == TestStatus.Failed || status == TestStatus.Error)
      {
        string errorMessage = msResult.ErrorMessage;
        dxResult = new TestResult(status, errorMessage);
        dxResult.SetStackTrace(msResult.ErrorStackTrace);
        dxResult.AssertResult = GetAssertResult(errorMessage);
      }
      else if (status == TestStatus.Passed || status == TestStatus.Ignored || status == TestStatus.NotImplemented)
        dxResult = new TestResult(status);

      if (dxResult != null)
        dxResult.Duration = msResult.Duration.TotalSeconds;

      return dxResult;

    }

    /// <summary>
    /// The framework assembly is found by simple name among the assemblies already loaded in the
    /// current AppDomain. It is never loaded here, so the method returns null when nothing has
    /// loaded it or when enumeration throws.
    /// </summary>
    private static Assembly GetUnitTestFrameworkAssembly()
    {
      try
      {
        Assembly[ ] LoadedAssemblies = AppDomain.CurrentDomain.GetAssemblies( );
        foreach (Assembly loadedAssembly in LoadedAssemblies)
        {
          if (loadedAssembly.GetName( ).Name == "Microsoft.VisualStudio.QualityTools.UnitTestFramework")
            return loadedAssembly;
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
      var assembly = GetUnitTestFrameworkAssembly();
      if (assembly == null)
        return null;
      try
      {
        Type assertType = assembly.GetType("Microsoft.VisualStudio.TestTools.UnitTesting.Assert");
        if (assertType == null)
          return null;
        // Only the AreEqual(object, object, string) overload is selected. GetAssertAreEqualRegex
        // needs the message argument so that all three groups appear in the failure text.
        return assertType.GetMethod("AreEqual", new Type[] { typeof(object), typeof(object), typeof(string) });
      }
      catch
      {
        return null;
      }
    }

    private static Regex _AssertAreEqualMessageRegex;
    /// <summary>
    /// The successful result is cached in a static field. The fallback pattern used when AreEqual
    /// cannot be found is not cached and is built again on each call. If the invocation does not
    /// throw AssertFailedException, the method returns null and tries again on the next call.
    /// </summary>
    private static Regex GetAssertAreEqualRegex()
    {
      if (_AssertAreEqualMessageRegex != null)
        return _AssertAreEqualMessageRegex;
      MethodInfo assertMethod = GetAreEqualMethod();
      if (assertMethod == null)
        return new Regex(@"((?<message>[\s\S]*)([\S]*)Expected[^:]*:\s*<(?<expected>[\s\S]*)>.([\s\S]*)Actual[^:]*:\s*<(?<actual>[\s\S]*)>.)", RegexOptions.IgnoreCase);

      //Play the trick & make sure our regex is always same with hose of vstest
      try
      {
        // The expected and actual arguments are unequal strings, so the assert fails. Its
        // exception message then holds the three group patterns in the places where real values
        // would appear, and that text becomes the regex.
        assertMethod.Invoke(null, new object[] { "(?<expected>[\\s\\S]*)", "(?<actual>[\\s\\S]*)", "(?<message>[\\s\\S]*)" });
      }
      catch (Exception ex)
      {
        TargetInvocationException tie = ex as TargetInvocationException;
        if (tie != null && tie.InnerException != null && tie.InnerException.GetType().Name == "AssertFailedException")
          _AssertAreEqualMessageRegex = new Regex(tie.InnerException.Message, RegexOptions.IgnoreCase);
      }
      return _AssertAreEqualMessageRegex; 
    }


    private static AssertResult GetAssertResult(string text)
    {
      if (string.IsNullOrEmpty(text))
        return null;

      // A null regex, an empty message or a message that does not match all give no AssertResult.
      // The failure is still reported, only without expected and actual values.
      Match match = GetAssertAreEqualRegex()?.Match(text);
      if (match == null || !match.Success)
        return null;

      var expected = match.Result("${expected}");

      var actual = match.Result("${actual}");

      return new AssertResult(match.Result("${message}"), expected, actual);
    }

    public static TestStatus GetTestStatus(TestOutcome outcome)
    {
      switch (outcome)
      {
        case TestOutcome.Passed:
          return TestStatus.Passed;
        case TestOutcome.Failed:
          return TestStatus.Failed;
        case TestOutcome.Skipped:
          return TestStatus.Ignored;
        default:
          return TestStatus.NotExecuted;
      }
    }

    public static string GetTypeFullName(TestCase testCase)
    {
      // The "ClassName" property is preferred. Otherwise the last segment of the fully qualified
      // name is removed, so "A.B.Test" gives "A.B". A name with no dot, or whose only dot is at
      // index 0, is returned whole, and an empty string is returned when neither property exists.
      TestProperty property = testCase.Properties.FirstOrDefault(x => x.Label == "ClassName");
      if (property == null)
      {
        //MSpec legacy
        property = testCase.Properties.FirstOrDefault(x => x.Id == "TestCase.FullyQualifiedName");
        if (property == null)
          return string.Empty;
        string fullName = testCase.GetPropertyValue(property) as string;
        var index = fullName.LastIndexOf('.');
        return (index > 0) ? fullName.Remove(index) : fullName;
      }

      return testCase.GetPropertyValue(property) as string;
    }

    public static string GetTestName(TestCase testCase)
    {
      // When there is no dot, LastIndexOf gives -1 and the whole name is returned. For example,
      // "A.B.Test" gives "Test".
      int index = testCase.FullyQualifiedName.LastIndexOf(".");
      return testCase.FullyQualifiedName.Substring(index + 1);
    }

    public static IEnumerable<string> GetTestCategories(TestCase testCase)
    {
      TestProperty property = testCase.Properties.FirstOrDefault(x => x.Label == "TestCategory");
      if (property == null)
        return new string[0];
      // The categories are read only when the property value is a string array. Any other value
      // type, or a missing property, gives an empty array.
      string[] property_values = testCase.GetPropertyValue(property) as string[];
      if (property_values == null)
        return new string[0];
      return property_values;
    }

    public static NativeTestMethod GetNativeTestMethod(TestCase testCase)
    {
      return new NativeTestMethod(GetTypeFullName(testCase), GetTestName(testCase))
      {
        NativeKey = testCase.Id.ToString(),
        Categories = GetTestCategories(testCase)
      };
    }

    public static string GetNameSpaceFullName(TestCase msTest)
    {
      if (msTest == null)
        return null;
      string typeName = GetTypeFullName(msTest);
      // For example, the type "A.B.C" gives "A.B". A type with no namespace gives an empty string,
      // and NamespaceFilter then accepts the test.
      var index = typeName.LastIndexOf(".");
      if (index <= 0)
        return string.Empty;
      return typeName.Substring(0, index);
    }
    public static string GetNativeKey(TestCase msTest)
    {
      if (msTest != null)
        return msTest.Id.ToString();
      return string.Empty;
    }

    /// <summary>
    /// A non-bool "IsEnabled" property counts as disabled. A test without one counts as enabled: the
    /// MSTest adapter sets none, and reports an ignored test as skipped when it runs.
    /// </summary>
    public static bool IsEnabled(TestCase msTest)
    {
      TestProperty property = msTest.Properties.FirstOrDefault(x => x.Label == "IsEnabled");
      if (property == null)
        return true;
      if (property.GetValueType() != typeof(bool))
        return false;
      return (bool)msTest.GetPropertyValue(property);
    }

    /// <summary>
    /// The TestCase is changed in place, so the same object passed to the run executes as enabled.
    /// Missing or non-bool properties are left alone.
    /// </summary>
    public static void ForceEnable(TestCase msTest)
    {
      TestProperty property = msTest.Properties.FirstOrDefault(x => x.Label == "IsEnabled");
      if (property == null || property.GetValueType() != typeof(bool))
        return;

      bool flag = (bool)msTest.GetPropertyValue(property);
      if (!flag)
        msTest.SetPropertyValue<bool>(property, true);
    }

    public static string GetConsoleOut(Microsoft.VisualStudio.TestPlatform.ObjectModel.TestResult testResult)
    {
      if (testResult == null || testResult.Messages == null)
        return string.Empty;
      // Every standard output message is joined in order. GetErrorOut, by contrast, returns only
      // the first standard error message.
      var items = testResult.Messages.Where(x => x.Category == "StdOutMsgs");
      string result = "";
      foreach (var item in items)
      {
        result += item.Text;
      }
      return result;
    }

    public static string GetErrorOut(Microsoft.VisualStudio.TestPlatform.ObjectModel.TestResult testResult)
    {
      if (testResult == null || testResult.Messages == null)
        return string.Empty;
      var items = testResult.Messages.FirstOrDefault(x => x.Category == "StdErrMsgs");
      if (items != null)
        return items.Text;
      return string.Empty;
    }

  }
}
