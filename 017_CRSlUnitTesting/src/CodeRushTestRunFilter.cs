/*
 * Run filter that applies the SLFilterBase list from SLTestExecuteInfo while reporting discovered
 * tests to the host page. GetTestClasses and GetTestMethods pass each method through
 * NeedAddTestMethod, which records it once in _CollectedTests and in a per-call SLTestInfoList;
 * CollectedTests then sends that list through window.external.TestsCollected when it is non-empty.
 * Classes are kept only when every filter matches them, methods only when at least one filter
 * matches their full name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Silverlight.Testing;
using Microsoft.Silverlight.Testing.UnitTesting;
using Microsoft.Silverlight.Testing.Harness;
using System.Collections.Generic;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;
using System.Linq;
using System.Windows.Browser;
using Microsoft.Silverlight.Testing.Client;

namespace CR_SlUnitTesting
{
	public class CodeRushTestRunFilter : TestRunFilter
	{
		SLTestExecuteInfo _Info;
		/// <summary>
		/// Methods already reported, so a method seen both in GetTestClasses and in GetTestMethods
		/// is sent to the host only once.
		/// </summary>
		List<ITestMethod> _CollectedTests;

		public CodeRushTestRunFilter(SLTestExecuteInfo info, UnitTestSettings settings, UnitTestHarness harness)
			: base(settings, harness)
		{
			_Info = info;
			_CollectedTests = new List<ITestMethod>();
		}

		void CollectedTests(SLTestInfoList tests)
		{
			if (tests == null || tests.Count == 0)
			{
				return;
			}

			((ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("external")).Invoke("TestsCollected", tests.Serialize());
		}

		/// <summary>
		/// Returns true when any filter matches the "Type.FullName.MethodName" string; with no
		/// filters it returns false. The collection side effect happens whatever the result.
		/// </summary>
		bool NeedAddTestMethod(ITestMethod test, ITestClass @class, SLTestInfoList coll)
		{
			string fullName = TestRunnerHelper.GetTestFullName(@class, test);

			if (!_CollectedTests.Contains(test))
			{
				SLTestInfo info = new SLTestInfo(@class.Type.FullName, test.Name, test.Description, test.Category, test.Name);
				coll.Add(info);
				_CollectedTests.Add(test);
			}

			foreach (SLFilterBase filter in _Info.Filters)
			{
				if (filter.Match(fullName))
				{
					return true;
				}
			}

			return false;
		}

		public override List<ITestClass> GetTestClasses(IAssembly assembly, TestClassInstanceDictionary instances)
		{
			List<ITestClass> classes = base.GetTestClasses(assembly, instances);

			if (classes == null)
			{
				return null;
			}

			SLTestInfoList collTests = new SLTestInfoList();

			List<ITestClass> collClasses = new List<ITestClass>();
			foreach (ITestClass _class in classes)
			{
				foreach (ITestMethod method in _class.GetTestMethods())
				{
					// The result is ignored here: this pass only gathers every method of the class
					// for reporting.
					NeedAddTestMethod(method, _class, collTests);
				}

				bool needClass = true;
				// An empty filter array leaves needClass true, so all classes are kept.
				foreach (SLFilterBase filter in _Info.Filters)
				{
					if (!filter.Match(_class))
					{
						needClass = false;
						break;
					}
				}

				if (needClass)
				{
					collClasses.Add(_class);
				}
			}

			CollectedTests(collTests);

			return collClasses;
		}

		public override List<ITestMethod> GetTestMethods(ITestClass test, object instance)
		{
			List<ITestMethod> methods = base.GetTestMethods(test, instance);

			if (methods == null)
			{
				return null;
			}

			List<ITestMethod> filteredMethods = new List<ITestMethod>();
			SLTestInfoList collTests = new SLTestInfoList();

			foreach (ITestMethod method in methods)
			{
				if (NeedAddTestMethod(method, test, collTests))
				{
					filteredMethods.Add(method);
				}
			}

			CollectedTests(collTests);

			return filteredMethods;
		}
	}
}
