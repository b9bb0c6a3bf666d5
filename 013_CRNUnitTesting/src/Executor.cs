/*
 * Discovers and runs the NUnit tests in one assembly for CodeRush. Execute sets up NUnit's
 * services and add-in host once, builds the suite and turns each leaf test into a
 * NativeTestMethod. It collects with RowTest handling first and falls back to a plain walk if that
 * throws. It then counts and runs the tests through an NUnitListener, which filters them and
 * reports their results. The two static name helpers strip generic argument brackets from fixture
 * type names so they compare with the names used by the filters.
 */
namespace CR_NUnitTesting
{
	using System;
	using NUnit.Util;
	using NUnit.Core;
	using System.IO;
	using System.Collections.Generic;
	using DevExpress.CodeRush.Core.Testing;
	using System.Collections;
	using System.Text;
	using NUnit.Core.Extensions.RowTest;
	using NUnit.Core.Extensions;
	using System.Reflection;

	public class Executor : IUnitTestNativeExecutor
	{
		/// <summary>
		/// Returns at once when the add-in host is already initialized, so services are registered
		/// only on the first call. InitializeServices must follow the AddService calls, and the
		/// registry is stored in AppDomain data before the host starts.
		/// </summary>
		void Initialize()
		{
			if (CoreExtensions.Host.Initialized)
				return;
			ServiceManager.Services.AddService(new SettingsService());
			ServiceManager.Services.AddService(new DomainManager());
			ServiceManager.Services.AddService(new AddinRegistry());
			ServiceManager.Services.AddService(new AddinManager());
			ServiceManager.Services.InitializeServices();

			AppDomain.CurrentDomain.SetData("AddinRegistry", Services.AddinRegistry);
			if (!CoreExtensions.Host.Initialized)
				CoreExtensions.Host.InitializeService();
		}

		/// <summary>
		/// Yields only the string entries and skips nulls and other types; a null list yields
		/// nothing.
		/// </summary>
		IEnumerable<string> GetCategories(IList list)
		{
			if (list == null)
				yield break;
			foreach (object item in list)
			{
				string categoryName = item as string;
				if (categoryName != null)
					yield return categoryName;
			}
		}

		/// <summary>
		/// Recurses into every suite and adds one NativeTestMethod per leaf test. A RowTestSuite
		/// parent is skipped so the method is attributed to the fixture above it. The categories of
		/// the test and its direct parent are merged, and the test is explicit if either it or its
		/// parent is.
		/// </summary>
		void CollectTestsWithRow(IList tests, List<NativeTestMethod> coll, Assembly assembly)
		{
			foreach (object test in tests)
			{
				ITest iTest = test as ITest;
				if (iTest == null)
					continue;
				if (iTest.IsSuite)
				{
					CollectTestsWithRow(iTest.Tests, coll, assembly);
					continue;
				}
				ITest parent = iTest.Parent;
				if (parent is RowTestSuite)
					parent = parent.Parent;
				string name = iTest.TestName.Name;

				// When name of tests declared in base class are collected, the full name is returned instead of plain name.
				// As we want plain name, we get the base class and the .
				if (name.Contains(".") && parent is Test)
					name = RemoveBaseClassFromTestName(((Test)parent).FixtureType, name);

				NativeTestMethod method = new NativeTestMethod(parent.TestName.FullName, name);

				method.NativeKey = iTest.TestName.FullName;
				method.Description = iTest.Description;
				List<string> list = new List<string>();
				if (iTest.Categories != null && iTest.Categories.Count > 0)
					list.AddRange(GetCategories(iTest.Categories));
				if (iTest.Parent.Categories != null && iTest.Parent.Categories.Count > 0)
					list.AddRange(GetCategories(iTest.Parent.Categories));
				if (list.Count > 0)
					method.Categories = list;
				method.Explicit = iTest.RunState == RunState.Explicit || iTest.Parent.RunState == RunState.Explicit;

				// GetParamValues works from the full name. When it yields parameters, their types
				// are looked up using the fixture's full name (the grandparent) and the method
				// name (the parent).
				method.Parameters = NativeTestMethod.GetParamValues(iTest.TestName.FullName);
				// Each continue inside the try still runs the finally, so the method is always
				// added. Only ParametersTypes stays unset when the assembly, parameters or
				// ancestors are missing.
				try
				{
					if (method.Parameters == null || assembly == null)
						continue;
					ITest testCallback = iTest.Parent;
					if (testCallback == null)
						continue;
					ITest testFixture = testCallback.Parent;
					if (testFixture == null)
						continue;
					method.ParametersTypes = NativeTestMethod.GetParamTypes(assembly, testFixture.TestName.FullName, testCallback.TestName.Name, method.Parameters.Length);
				}
				finally
				{
					coll.Add(method);
				}
			}
		}

		/// <summary>
		/// Same as CollectTestsWithRow, except the parent is used as it is, with no RowTestSuite
		/// step. Execute uses it when the row-aware walk throws.
		/// </summary>
		void CollectTestsSimple(IList tests, List<NativeTestMethod> coll, Assembly assembly)
		{
			foreach (object test in tests)
			{
				ITest iTest = test as ITest;
				if (iTest == null)
					continue;
				if (iTest.IsSuite)
				{
					CollectTestsSimple(iTest.Tests, coll, assembly);
					continue;
				}
				ITest parent = iTest.Parent;
				string name = iTest.TestName.Name;

				// When name of tests declared in base class are collected, the full name is returned instead of plain name.
				// As we want plain name, we get the base class and the .
				if (name.Contains(".") && parent is Test)
					name = RemoveBaseClassFromTestName(((Test)parent).FixtureType, name);

				NativeTestMethod method = new NativeTestMethod(parent.TestName.FullName, name);

				method.NativeKey = iTest.TestName.FullName;
				method.Description = iTest.Description;
				List<string> list = new List<string>();
				if (iTest.Categories != null && iTest.Categories.Count > 0)
					list.AddRange(GetCategories(iTest.Categories));
				if (iTest.Parent.Categories != null && iTest.Parent.Categories.Count > 0)
					list.AddRange(GetCategories(iTest.Parent.Categories));
				if (list.Count > 0)
					method.Categories = list;
				method.Explicit = iTest.RunState == RunState.Explicit || iTest.Parent.RunState == RunState.Explicit;

				method.Parameters = NativeTestMethod.GetParamValues(iTest.TestName.FullName);
				try
				{
					if (method.Parameters == null || assembly == null)
						continue;
					ITest testCallback = iTest.Parent;
					if (testCallback == null)
						continue;
					ITest testFixture = testCallback.Parent;
					if (testFixture == null)
						continue;
					method.ParametersTypes = NativeTestMethod.GetParamTypes(assembly, testFixture.TestName.FullName, testCallback.TestName.Name, method.Parameters.Length);
				}
				finally
				{
					coll.Add(method);
				}
			}
		}

		/// <summary>
		/// Checks base classes from the nearest one upward and strips the first whose name plus a
		/// dot starts the test name. For example, with base class BaseTests, "BaseTests.Works"
		/// becomes "Works". A name with no matching base class is returned unchanged.
		/// </summary>
		private string RemoveBaseClassFromTestName(Type fixtureType, string testName)
		{
			if (fixtureType == null || String.IsNullOrEmpty(testName))
				return testName;
			Type baseType = fixtureType.BaseType;
			while (baseType != null)
			{
				if (testName.StartsWith(baseType.Name + "."))
					return testName.Substring(baseType.Name.Length + 1);
				baseType = baseType.BaseType;
			}
			return testName;
		}

		/// <summary>
		/// Drops every bracketed span from the full name, nested brackets included. For a name such
		/// as "Ns.Fixture`1[[System.Int32]]", the depth goes to 1 and then 2 on '[' and back to 0
		/// on ']', so only "Ns.Fixture`1" is kept. A name without '[' is returned unchanged, and a
		/// null type gives an empty string.
		/// </summary>
		internal static string GetFixtureFullNameFromTestMethod(Type type)
		{
			if (type == null)
				return String.Empty;
			string fullName = type.FullName;
			if (fullName.IndexOf('[') == -1)
				return fullName;
			// Test classes with type arguments has the following form:
			// FixtureType.Title[GenericType, GenericType[GenericType], GenericType].Name
			StringBuilder title = new StringBuilder();
			int squareBrackets = 0;
			for (int i = 0; i < fullName.Length; i++)
			{
				if (fullName[i] == '[')
					squareBrackets++;
				else if (squareBrackets > 0 && fullName[i] == ']')
					squareBrackets--;
				else if (squareBrackets <= 0)
					title.Append(fullName[i]);
			}
			return title.ToString();
		}

		/// <summary>
		/// Joins the bracket-free fixture name and the method name with a dot. Returns an empty
		/// string when the method or its fixture type is null.
		/// </summary>
		internal static string GetFullNameFromTestMethod(NUnitTestMethod testMethod)
		{
			if (testMethod == null || testMethod.FixtureType == null)
				return String.Empty;
			string methodName = testMethod.Method.Name;
			return string.Format("{0}.{1}", GetFixtureFullNameFromTestMethod(testMethod.FixtureType), methodName);
		}

		/// <summary>
		/// Runs with the assembly's folder as the current directory so relative paths in tests
		/// resolve there; the old directory is restored when the method exits.
		/// </summary>
		public void Execute(ExecuteTestData data)
		{
			if (data == null)
				return;

			string cur_dir = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Path.GetDirectoryName(data.AssemblyLocation));
			try
			{
			Initialize();

			TestSuiteBuilder builder = new TestSuiteBuilder();

			data.Listener.WriteCollectingTests();
			TestSuite suite = builder.Build(new TestPackage(data.AssemblyLocation)) as TestSuite;

			List<NativeTestMethod> testMethods = new List<NativeTestMethod>();
			// The collectors use this assembly only to resolve parameter types through reflection.
			Assembly assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);
			try
			{
				// If the row-aware walk throws, any methods it collected are discarded and the
				// plain walk runs from the start.
				CollectTestsWithRow(suite.Tests, testMethods, assembly);
			}
			catch
			{
				testMethods.Clear();
				CollectTestsSimple(suite.Tests, testMethods, assembly);
			}

			NUnitListener listener = new NUnitListener(data, testMethods);
			// Counting with the listener applies its filters and gives the number of tests to run.
			// Counting with the empty filter gives the assembly's total, and both numbers are
			// reported before the run.
			int count = suite.CountTestCases(listener);

			int totalCount = suite.CountTestCases(TestFilter.Empty);
			data.Listener.WriteCollectingTestsFinished(totalCount, count);
			data.Listener.SetCollectedTests(testMethods, count, data.ProviderName, data.ProjectName);

			// Text written through TestContext during the run goes to the listener as TestOutput
			// events, so these writers must be set before suite.Run.
			TestContext.Out = new EventListenerTextWriter(listener, TestOutputType.Out);
			TestContext.Error = new EventListenerTextWriter(listener, TestOutputType.Error);
			// The listener serves both as the event sink and as the filter that chooses which
			// tests run.
			suite.Run(listener, listener);
			}
			finally
			{
			Directory.SetCurrentDirectory(cur_dir);
			}
		}
	}
}
