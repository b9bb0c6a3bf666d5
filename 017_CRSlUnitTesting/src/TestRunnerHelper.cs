/*
 * Builds a test's full name from the class type's full name, a dot and the method name, e.g.
 * "Demo.MathTests" and "Adds" give "Demo.MathTests.Adds"; this is the string CodeRushTestRunFilter
 * passes to the filters.
 */
using System;
using System.Windows;
using Microsoft.Silverlight.Testing.Harness;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using Microsoft.Silverlight.Testing.UnitTesting;
using Microsoft.Silverlight.Testing;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace CR_SlUnitTesting
{
	public static class TestRunnerHelper
	{
		public static string GetTestFullName(ITestClass testClass, ITestMethod testMethod)
		{
			return string.Format("{0}.{1}", testClass.Type.FullName, testMethod.Name);
		}
	}
}
