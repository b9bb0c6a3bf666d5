/*
 * Runs the NUnit tests of one assembly for the host. Execute points the working directory at the
 * assembly's folder, loads it and calls ExecuteInternal. That method builds the NUnit suite,
 * flattens its leaf tests into descriptors keyed by NUnit test Id and reports total and selected
 * counts. An NUnitListener built from those descriptors then serves as both run filter and result
 * listener, while console and Debug output go to the host listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;

using NUnit.Framework.Api;
using NUnit.Framework;
using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;
using System.Runtime.Remoting;
using System.IO;

using DevExpress.CodeRush.Core.Testing;

using TestMethod = NUnit.Framework.Internal.TestMethod;

namespace CR_NUnitTesting
{
	public class Executor : IUnitTestNativeExecutor
	{
		#region CollectTests
		/// <summary>
		/// Walks the suite tree depth first: suites recurse, and each leaf becomes one descriptor
		/// added under its Id; Dictionary.Add throws if two leaves share an Id.
		/// </summary>
		void CollectTests(IList<ITest> tests, IDictionary<string, NativeTestMethod> coll, Assembly assembly)
		{
			foreach (ITest t in tests)
			{
				if (t == null)
					continue;

				if (t.IsSuite)
				{
					CollectTests(t.Tests, coll, assembly);
					continue;
				}

				ITest fixture = t.Parent;
				// Parameterized cases sit under a method suite, so the fixture is one level
				// further up.
				if (fixture is ParameterizedMethodSuite)
					fixture = fixture.Parent;

				string name = t.Name;
				if (name.Contains(".") && fixture is Test)
				{
					name = RemoveBaseClassFromTestName(fixture.TypeInfo != null ? fixture.TypeInfo.Type : null, name);
				}

				NativeTestMethod test = new NativeTestMethod(fixture.FullName, name);
				test.NativeKey = GetNativeKey(t);
				test.Description = t.Properties.Get("Description") as string;

				var categories = t.Categories();
				if (categories != null && categories.Count() > 0)
					test.Categories = categories;

				test.Explicit = t.RunState == RunState.Explicit || t.Parent.RunState == RunState.Explicit;

				// Arguments is read by reflection as a non-public property; when the property is
				// absent, parameter values are parsed from the full name instead, and when it
				// holds no arguments, Parameters stays unset.
				PropertyInfo pi = t.GetType().GetProperty("Arguments", BindingFlags.Instance | BindingFlags.NonPublic);
				if (pi != null)
				{
					object[] args = pi.GetValue(t, null) as object[];
					if (args != null && args.Length > 0)
					{
						var types = new List<string>();
						var values = new List<string>();
						foreach (object arg in args)
						{
							object value = arg ?? string.Empty;
							types.Add(value.GetType().FullName);
							values.Add(GetArgumentValue(value));
						}
						test.Parameters = values.ToArray();
						test.ParametersTypes = types.ToArray();
					}
				}
				else
				{
					test.Parameters = NativeTestMethod.GetParamValues(t.FullName);
				}

				try
				{
					// Types resolved from the assembly replace those taken from the argument
					// values; the finally block adds the test even when this lookup throws, is
					// skipped, or continue leaves the iteration.
					if (test.Parameters != null && assembly != null)
					{
						ITest method = t.Parent; //method suite
						if (method == null)
							continue;
						ITest f = method.Parent; // fixture
						if (f != null)
							test.ParametersTypes = NativeTestMethod.GetParamTypes(assembly, f.FullName, method.Name, test.Parameters.Length);
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					coll.Add(t.Id, test);
				}
			}
		}

		/// <summary>
		/// Renders an argument as text: strings as they are, other scalars by ToString, enumerables
		/// as bracketed lists joined by "; " recursively, so new[] { 1, 2 } gives "[1; 2]" and a
		/// list holding {1} and {2, 3} gives "[[1]; [2; 3]]".
		/// </summary>
		static string GetArgumentValue(object arg)
		{
			if (arg == null)
				return "null";
			if (arg is string)
				return (string)arg;
			System.Collections.IEnumerable enumerable = arg as System.Collections.IEnumerable;
			if (enumerable == null)
				return arg.ToString();
			StringBuilder sb = new StringBuilder("[");
			foreach (object value in enumerable)
			{
				if (sb.Length > 1)
					sb.Append("; ");
				sb.Append(GetArgumentValue(value));
			}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Strips the first base class name found as a prefix, searching upward from the direct
		/// base, not the fixture's own type; with fixture Derived : BaseTests, "BaseTests.Check"
		/// becomes "Check".
		/// </summary>
		string RemoveBaseClassFromTestName(Type fixtureType, string testName)
		{
			if (fixtureType == null || string.IsNullOrEmpty(testName))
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
		/// Removes every bracketed section, counting nesting, so a closed generic such as
		/// "Ns.Fix`1[[System.Int32, mscorlib]]" yields "Ns.Fix`1".
		/// </summary>
		internal static string GetFixtureFullNameFromTestMethod(Type type)
		{
			if (type == null)
				return string.Empty;

			string fullName = type.FullName;

			if (fullName.IndexOf('[') == -1)
				return fullName;

			StringBuilder builder = new StringBuilder();
			int nested = 0;
			for (int i = 0; i < fullName.Length; i++)
			{
				if (fullName[i] == '[')
					nested++;
				else
					if (nested > 0 && fullName[i] == ']')
						nested--;
					else
						if (nested <= 0)
							builder.Append(fullName[i]);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Builds "Fixture.Method" from the nearest TestFixture ancestor with generic arguments
		/// stripped; empty when no such ancestor exists.
		/// </summary>
		internal static string GetFullNameFromTestMethod(TestMethod testMethod)
		{
			if (testMethod == null)
				return string.Empty;
			ITest fixture = testMethod.Parent;
			while (fixture != null && !(fixture is TestFixture))
				fixture = fixture.Parent;
			if (fixture == null)
				return string.Empty;
			string name = testMethod.Method.Name;
			return string.Format("{0}.{1}", GetFixtureFullNameFromTestMethod(fixture.TypeInfo != null ? fixture.TypeInfo.Type : null), name);
		}

		/// <summary>
		/// Gives a parameterized case a key such as "Ns.Fix.M(1, a)" for arguments 1 and "a"; other
		/// tests, and cases without arguments, use FullName. TestFilter recomputes this key, so
		/// both sides share one format.
		/// </summary>
		internal static string GetNativeKey(ITest test)
		{
			TestMethod testMethod = test as TestMethod;
			if (testMethod == null)
				return test.FullName;

			PropertyInfo pi = test.GetType().GetProperty("Arguments", BindingFlags.Instance | BindingFlags.NonPublic);
			if (pi == null)
				return test.FullName;

			object[] args = pi.GetValue(test, null) as object[];
			if (args == null || args.Length == 0)
				return test.FullName;

			var values = new List<string>();
			foreach (object arg in args)
			{
				object value = arg ?? string.Empty;
				values.Add(GetArgumentValue(value));
			}

			return string.Format("{0}({1})", GetFullNameFromTestMethod(testMethod), string.Join(", ", values.ToArray()));
		}
		#endregion

		#region Execute
		public void Execute(ExecuteTestData data)
		{
			if (data == null)
				return;

			string directory = Directory.GetCurrentDirectory(); //restore at the end
			Directory.SetCurrentDirectory(Path.GetDirectoryName(data.AssemblyLocation));
			try
			{
				Assembly assembly = UnitTestAssemblyResolver.Load(data.AssemblyLocation);
				// Reading each type's attributes instantiates them here, inside the try, so a
				// failure is written to the host output instead of escaping.
				foreach (Type t in assembly.GetTypes())
				{
					t.GetCustomAttributes(true);
				}
				ExecuteInternal(data, assembly);
			}
			catch (Exception ex)
			{
				data.Listener.WriteLineToOutput(ex.GetType().FullName);
				data.Listener.WriteLineToOutput(ex.Message);
			}
			Directory.SetCurrentDirectory(directory);
		}

		void ExecuteInternal(ExecuteTestData data, Assembly assembly)
		{
			NUnitTestAssemblyRunner runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
			data.Listener.WriteCollectingTests();

			TestSuite suite = runner.Load(assembly, new Dictionary<string, object>()) as TestSuite;

			Dictionary<string, NativeTestMethod> coll = new Dictionary<string, NativeTestMethod>();
			CollectTests(suite.Tests, coll, assembly);

			NUnitListener listener = new NUnitListener(data, coll);

			// Counting with the listener applies the host's filters, while TestFilter.Empty counts
			// every case; both numbers go to the host.
			int testCount = runner.CountTestCases(listener);
			data.Listener.WriteCollectingTestsFinished(runner.CountTestCases(TestFilter.Empty), testCount);
			data.Listener.SetCollectedTests(coll.Values, testCount, data.ProviderName, data.ProjectName);

			Console.SetOut(new InternalTextWriter(data.Listener, true));
			Console.SetError(new InternalTextWriter(data.Listener, false));
			Debug.Listeners.Add(new DebugListener(data.Listener));

			// The listener is passed twice: once to receive results and once as the filter
			// choosing which tests run.
			runner.Run(listener, listener);
		}

		class DebugListener : TraceListener
		{
			private IUnitTestExecuteListener _Listener;
			public DebugListener(IUnitTestExecuteListener listener)
			{
				_Listener = listener;
			}

			public override void Write(string message)
			{
				if (string.IsNullOrEmpty(message))
					return;
				_Listener.ConsoleOutput(message);
			}

			public override void WriteLine(string message)
			{
				if (string.IsNullOrEmpty(message))
					return;
				Write(message + Environment.NewLine);
			}
		}

		/// <summary>
		/// Routes Console writes to the host: the output flag picks the console stream when true
		/// and the error stream when false.
		/// </summary>
		class InternalTextWriter : TextWriter
		{
			private IUnitTestExecuteListener _Listener;
			private bool _Output;

			public InternalTextWriter(IUnitTestExecuteListener listener, bool output)
			{
				_Listener = listener;
				_Output = output;
			}

			private void InternalWrite(string text)
			{
				if (string.IsNullOrEmpty(text))
					return;
				if (_Output)
					_Listener.ConsoleOutput(text);
				else
					_Listener.ErrorOutput(text);
			}

			public override void Write(char value)
			{
				InternalWrite(value.ToString());
			}

			public override void Write(string value)
			{
				InternalWrite(value);
			}

			public override void WriteLine(string value)
			{
				InternalWrite(value + Environment.NewLine);
			}

			public override Encoding Encoding
			{
				get { return Encoding.Default; }
			}
		}
		#endregion
	}
}
