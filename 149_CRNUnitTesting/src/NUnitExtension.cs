/*
 * Lets the CodeRush test runner recognise, locate and run NUnit tests for several NUnit version
 * bands, one UnitTestProvider field per band. Handlers decide whether a project references a
 * matching NUnit.Framework, and whether a type is a fixture or a method is a test, judged by NUnit
 * attributes or, for 2.2, by old-style naming. Other handlers find the framework folder from the
 * registry, a TestDriven.NET folder or the solution's references. InitializePlugIn binds each
 * provider's execute handler to Execute with a fixed version pair. Execute loads a matching
 * executor DLL and hands it the test data.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.Win32;
using XmlAttribute = System.Xml.XmlAttribute;
using XmlNode = System.Xml.XmlNode;

namespace CR_NUnitTesting{
	public partial class NUnitExtension : StandardPlugIn {
		/// <summary>
		/// Container released by Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Provider for the 2.2 band; the other fields cover 2.4, 2.5/2.6, 3.0–3.3 and 3.4 and
		/// later. SetNativeFullName compares nUnitProvider24 by reference to choose its name
		/// format.
		/// </summary>
		private DevExpress.CodeRush.Core.Testing.UnitTestProvider nUnitProvider22;
		private DevExpress.CodeRush.Core.Testing.UnitTestProvider nUnitProvider24;
		private DevExpress.CodeRush.Core.Testing.UnitTestProvider nUnitProvider25;
		private DevExpress.CodeRush.Core.Testing.UnitTestProvider nUnitProvider30;
		private DevExpress.CodeRush.Core.Testing.UnitTestProvider nUnitProvider34;

		/// <summary>
		/// InitializePlugIn dereferences every provider field, so InitializeComponent must have
		/// assigned them before the host calls it.
		/// </summary>
		public NUnitExtension() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// Each lambda captures its own version pair, so nUnitProvider25 always ends up loading
			// CR_NUnitTesting25.dll and nUnitProvider34 loads CR_NUnitTesting34.dll.
			nUnitProvider22.ExecuteTestsHandler = (data) => { Execute(2, 2, data); };
			nUnitProvider24.ExecuteTestsHandler = (data) => { Execute(2, 4, data); };
			nUnitProvider25.ExecuteTestsHandler = (data) => { Execute(2, 5, data); };
			nUnitProvider30.ExecuteTestsHandler = (data) => { Execute(3, 0, data); };
			nUnitProvider34.ExecuteTestsHandler = (data) => { Execute(3, 4, data); };
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		/// <summary>
		/// Supported is cleared first, so a project without an NUnit.Framework reference is
		/// reported unsupported. An exact major.minor match is accepted. With supportHighter,
		/// anything at or above also passes. For 3, 4, true: 3.6 passes because 3 == 3 and 6 &gt;=
		/// 4, 4.0 passes because 4 &gt; 3, and 3.2 fails.
		/// </summary>
		private void IsReferencedAssembly(DevExpress.CodeRush.Core.Testing.IsProjectSupportedEventArgs ea, int major, int minor, bool supportHighter) {
			ea.Supported = false;
			DevExpress.CodeRush.StructuralParser.AssemblyReference reference = ea.GetAssemblyReference("NUnit.Framework");
			if (reference == null)
				return;
			ea.Supported = reference.MajorVersion == major && reference.MinorVersion == minor;
			if (!ea.Supported && supportHighter)
				ea.Supported = reference.MajorVersion > major || (reference.MajorVersion == major && reference.MinorVersion >= minor);
		}
		#endregion

		#region nUnitProvider2 (1.0v2, 1.0v3)

		#region nUnitProvider2.IsProjectSupported() method.
		/// <summary>
		/// Accepts only an NUnit.Framework 2.2 reference.
		/// </summary>
		private void nUnitProvider22_IsProjectSupported(object sender, DevExpress.CodeRush.Core.Testing.IsProjectSupportedEventArgs ea) {
			IsReferencedAssembly(ea, 2, 2, false);
		}

		#endregion
		#region nUnitProvider2.FindFrameworkPath() method.
		private string nUnitProvider22_FindFrameworkPath() {
			return GetFrameworkDir(2, 2);
		}

		#endregion

		#region nUnitProvider2.CheckTestMethod() method.
		/// <summary>
		/// In NUnit 2.2, a method whose name starts with "Test" counts as a test without any
		/// attribute, but only when the project's config enables OldStyleTestCases. Otherwise the
		/// attribute-based check decides.
		/// </summary>
		private void nUnitProvider22_CheckTestMethod(object sender, DevExpress.CodeRush.Core.Testing.AddTestMethodEventArgs ea) {
			DevExpress.CodeRush.StructuralParser.IMethodElement method = ea.Method as DevExpress.CodeRush.StructuralParser.IMethodElement;
			if (method == null)
				return;
			// SupportOldStyleTests runs first and reads config files from disk, so it costs file
			// I/O for every method checked, even ones not named Test*.
			if (SupportOldStyleTests(method.Project) && method.Name.StartsWith("Test")) {
				ea.IsTestMethod = true;
				ea.Description = ea.GetAttributeText("NUnit.Framework", "Description", method);
				ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", method);
				ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", ea.Fixture);
				ea.AddCategoriesFromAssemblyAttributes("NUnit.Framework", "Category", method.Project);
			} else
				nUnitProvider_CheckTestMethod(sender, ea);
		}
		#endregion

		#region nUnitProvider2.CanExecuteNative() method.
		private bool nUnitProvider22_CanExecuteNative(DevExpress.CodeRush.Core.Testing.CanExecuteEventArgs args) {
			// Requires the 2.2 runner assemblies nunit.core and nunit.util in the framework
			// folder.
			return args.CheckFrameworkAssemblies(2, 2, "nunit.core", "nunit.util");
		}

		#endregion
		#endregion

		#region nUnitProvider3 (1.0v4, 1.0v5, 1.0v6)

		#region nUnitProvider3.IsTestFixture() method.
		/// <summary>
		/// Walks up through enclosing types, so a class nested anywhere inside a generic type is
		/// also rejected. The recursion stops when Parent is not an ITypeElement, because the as
		/// cast then yields null.
		/// </summary>
		private bool HasGenericParentType(DevExpress.CodeRush.StructuralParser.ITypeElement type) {
			if (type == null)
				return false;
			if (type.IsGeneric)
				return true;
			return HasGenericParentType(type.Parent as DevExpress.CodeRush.StructuralParser.ITypeElement);
		}
		private void nUnitProvider_IsTestFixture(object sender, DevExpress.CodeRush.Core.Testing.IsTestFixtureEventArgs ea) {
			// A type is a fixture only when it carries TestFixture and is not generic or nested in
			// a generic type.
			ea.TypeIsTestFixture = !HasGenericParentType(ea.Type) &&
				ea.TypeHasAttribute(ea.Type, "NUnit.Framework", "TestFixture", true, true);
		}
		#endregion

		#region nUnitProvider3.CheckTestMethod() method.
		/// <summary>
		/// IsTestMethod is reset first, so each early return reports "not a test". Test, RowTest
		/// and TestCase attributes are searched with canBeDerived set to true.
		/// </summary>
		private void nUnitProvider_CheckTestMethod(object sender, DevExpress.CodeRush.Core.Testing.AddTestMethodEventArgs ea) {
			ea.IsTestMethod = false;
			DevExpress.CodeRush.StructuralParser.IMethodElement method = ea.Method as DevExpress.CodeRush.StructuralParser.IMethodElement;
			if (method == null)
				return;

			bool hasTest = false;
			if (!IsTestMethod(method, ea))
				return;
			hasTest = true;
			ea.IsTestMethod = true;
			ea.IsCandidateTestMethod = hasTest || ((method.Parameters != null) && (method.Parameters.Count > 0));
			ea.Description = ea.GetAttributeText("NUnit.Framework", "Description", method);
			ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", method);
			ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", ea.Fixture);
			ea.AddCategoriesFromAssemblyAttributes("NUnit.Framework", "Category", method.Project);
		}
		#endregion

		#region nUnitProvider3.IsProjectSupported() method.
		/// <summary>
		/// A 2.5 reference is accepted, and otherwise a 2.6 one. The second call clears Supported
		/// again before testing.
		/// </summary>
		private void nUnitProvider25_IsProjectSupported(object sender, DevExpress.CodeRush.Core.Testing.IsProjectSupportedEventArgs ea) {
			IsReferencedAssembly(ea, 2, 5, false);
			if(!ea.Supported)
				IsReferencedAssembly(ea, 2, 6, false);
		}
		#endregion

		#region nUnitProvider3.CanExecuteNative() method.
		/// <summary>
		/// Prefers 2.5 runner assemblies in the framework folder and falls back to 2.4 ones.
		/// </summary>
		private bool nUnitProvider25_CanExecuteNative(DevExpress.CodeRush.Core.Testing.CanExecuteEventArgs args) {
			if (args.CheckFrameworkAssemblies(2, 5, true, "nunit.core", "nunit.util", "nunit.core.interfaces"))
				return true;
			return args.CheckFrameworkAssemblies(2, 4, true, "nunit.core", "nunit.util", "nunit.core.interfaces");
		}
		#endregion

		#region nUnitProvider3.FindFrameworkPath() method.
		/// <summary>
		/// Lookup order: 2.5 install dir plus net-2.0\lib, then 2.6 install dir plus lib, then the
		/// 2.5 and 2.6 framework dirs. GetInstallDir already appends bin, so a 2.5 InstallDir of
		/// C:\N yields C:\N\bin\net-2.0\lib.
		/// </summary>
		private string nUnitProvider25_FindFrameworkPath() {
			string dir = GetInstallDir(2, 5);
			if (!String.IsNullOrEmpty(dir))
				return Path.Combine(dir, "net-2.0\\lib");
			dir = GetInstallDir(2, 6);
			if (!String.IsNullOrEmpty(dir))
				return Path.Combine(dir, "lib");
			dir = GetFrameworkDir(2, 5);
			if (!String.IsNullOrEmpty(dir))
				return dir;
			return GetFrameworkDir(2, 6);
		}
		#endregion

		#region nUnitProvider3.IsTestMethod(DevExpress.CodeRush.StructuralParser.IMethodElement method, DevExpress.CodeRush.Core.Testing.UnitTestEventArgs ea) method.
		private bool IsTestMethod(DevExpress.CodeRush.StructuralParser.IMethodElement method, DevExpress.CodeRush.Core.Testing.UnitTestEventArgs ea) {
			return IsTestMethod(method, ea, true);
		}

		/// <summary>
		/// True when the method has any one of Test, RowTest (from NUnit.Framework.Extensions) or
		/// TestCase.
		/// </summary>
		private bool IsTestMethod(DevExpress.CodeRush.StructuralParser.IMethodElement method, DevExpress.CodeRush.Core.Testing.UnitTestEventArgs ea, bool canBeDerived) {
			if(ea.GetAttribute("NUnit.Framework", "Test", method, canBeDerived) == null &&
					ea.GetAttribute("NUnit.Framework.Extensions", "RowTest", method, canBeDerived) == null &&
					ea.GetAttribute("NUnit.Framework", "TestCase", method, canBeDerived) == null)
				return false;
			return true;
		}
		#endregion

		#region nUnitProvider3.CheckTestMethod() method.
		/// <summary>
		/// Same flow as nUnitProvider_CheckTestMethod, except that attributes are looked up with
		/// canBeDerived set to false.
		/// </summary>
		private void nUnitProvider25_CheckTestMethod(object sender, DevExpress.CodeRush.Core.Testing.AddTestMethodEventArgs ea) {
			ea.IsTestMethod = false;
			DevExpress.CodeRush.StructuralParser.IMethodElement method = ea.Method as DevExpress.CodeRush.StructuralParser.IMethodElement;
			if (method == null)
				return;

			bool hasTest = false;
			if (!IsTestMethod(method, ea, false))
				return;
			hasTest = true;
			ea.IsTestMethod = true;
			ea.IsCandidateTestMethod = hasTest || ((method.Parameters != null) && (method.Parameters.Count > 0));
			ea.Description = ea.GetAttributeText("NUnit.Framework", "Description", method);
			ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", method);
			ea.AddCategoriesFromAttributes("NUnit.Framework", "Category", ea.Fixture);
			ea.AddCategoriesFromAssemblyAttributes("NUnit.Framework", "Category", ((IElement)method).Project);
		}

		#endregion
		#endregion

		#region nUnitProvider4 (2.4)

		#region nUnitProvider4.IsProjectSupported() method.
		/// <summary>
		/// Accepts only an NUnit.Framework 2.4 reference.
		/// </summary>
		private void nUnitProvider24_IsProjectSupported(object sender, DevExpress.CodeRush.Core.Testing.IsProjectSupportedEventArgs ea) {
			IsReferencedAssembly(ea, 2, 4, false);
		}
		#endregion

		#region nUnitProvider4.CanExecuteNative() method.
		/// <summary>
		/// 2.4 additionally needs nunit.core.extensions next to the core, util and interfaces
		/// assemblies.
		/// </summary>
		private bool nUnitProvider24_CanExecuteNative(DevExpress.CodeRush.Core.Testing.CanExecuteEventArgs args) {
			return args.CheckFrameworkAssemblies(2, 4, "nunit.core", "nunit.core.extensions", "nunit.util", "nunit.core.interfaces");
		}
		#endregion

		#region nUnitProvider4.FindFrameworkPath() method.
		private string nUnitProvider24_FindFrameworkPath() {
			return GetFrameworkDir(2, 4);
		}
		#endregion
		#endregion

		#region nUnitProvider5 (2.5)

		#region nUnitProvider5.IsTestFixture() method.
		/// <summary>
		/// Treats every non-abstract type as a fixture, with no attribute check.
		/// </summary>
		private void nUnitProvider25_IsTestFixture(object sender, DevExpress.CodeRush.Core.Testing.IsTestFixtureEventArgs ea) {
			ea.TypeIsTestFixture = !ea.Type.IsAbstract;
		}

		#endregion
		#endregion
		#region helpers

		/// <summary>
		/// Falls back to Program Files\TestDriven.NET 2.0\NUnit\&lt;major&gt;.&lt;minor&gt;, for
		/// example ...\NUnit\2.4. An empty string means no folder was found.
		/// </summary>
		private string GetFrameworkDir(int major, int minor) {
			string dir = GetInstallDir(major, minor);
			if (!string.IsNullOrEmpty(dir))
				return dir;
			string testDiven = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "TestDriven.NET 2.0");
			if (!Directory.Exists(testDiven))
				return string.Empty;
			dir = Path.Combine(testDiven, string.Format(@"NUnit\{0}.{1}", major, minor));
			if (!Directory.Exists(dir))
				return string.Empty;
			return dir;
		}
		private string GetInstallDir(int major, int minor) {
			// Two registry layouts. For minor <= 2 (2.2), subkeys of Software\nunit.org whose
			// names contain " 2.2" match. Otherwise subkeys of Software\nunit.org\Nunit whose
			// names start with, for example, "2.5" match. The current-user hive is tried before
			// local machine.
			string keyName = minor <= 2 ? @"Software\nunit.org" : @"Software\nunit.org\Nunit";
			try {
				RegistryKey key64 = Registry.CurrentUser.OpenSubKey(keyName);
				if (key64 == null)
					key64 = Registry.LocalMachine.OpenSubKey(keyName);
				if (key64 == null)
					return string.Empty;
				string ver = string.Format("{0}.{1}", major, minor);
				// The leading space keeps the Contains test on the version token rather than on
				// any digits inside the name.
				if (minor <= 2) ver = " " + ver;
				// The key is disposed when the loop ends or returns.
				using (key64)
				foreach (string name in key64.GetSubKeyNames()) {
					if (minor > 2) {
						if (!name.StartsWith(ver)) continue;
					} else {
						if (!name.Contains(ver)) continue;
					}
					// key64.Name carries the hive prefix, which Registry.GetValue needs to resolve
					// a full path. The first matching subkey, in enumeration order, with a
					// non-empty InstallDir wins, and bin is appended.
					string dir = Registry.GetValue(string.Format(@"{0}\{1}", key64.Name, name), "InstallDir", null) as string;
					if (!String.IsNullOrEmpty(dir))
						return Path.Combine(dir, "bin");
				}
			} catch (Exception e) {
				// Registry errors are logged and turned into the empty-string "not found" result.
				Log.SendException(e);
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds one extra TestMethod for a row attribute. The row is dropped when its argument
		/// count differs from the method's parameter count.
		/// </summary>
		private void AddRowTestFromAttr(
			DevExpress.CodeRush.StructuralParser.IAttributeElement rowAttribute,
			DevExpress.CodeRush.Core.Testing.AddTestMethodEventArgs ea,
			DevExpress.CodeRush.Core.Testing.UnitTestProvider provider) {

			if (ea == null || provider == null || rowAttribute == null)
				return;

			DevExpress.CodeRush.StructuralParser.IMethodElement mInfo = ea.Method as DevExpress.CodeRush.StructuralParser.IMethodElement;
			if (mInfo == null)
				return;

			string[] paramValues = ea.GetParamValues(rowAttribute);
			if (mInfo.Parameters != null && paramValues != null && mInfo.Parameters.Count != paramValues.Length)
				return;

			DevExpress.CodeRush.Core.Testing.TestMethod test = new DevExpress.CodeRush.Core.Testing.TestMethod(mInfo, provider, ea.Fixture, ea.File, ea.Categories, ea.Description);
			test.ParamValues = paramValues;
			ea.AddRowTest(test);
			SetNativeFullName(test, provider);
		}
		private void SetNativeFullName(DevExpress.CodeRush.Core.Testing.TestMethod test, DevExpress.CodeRush.Core.Testing.UnitTestProvider provider) {
			if (string.IsNullOrEmpty(test.FullName))
				return;
			// A parameterised native name is built only when every parameter has both a value and
			// a type.
			if (test.ParamValues == null || test.ParamValues.Length == 0 || test.ParamValues.Length != test.ParamTypes.Length)
				return;
			string[] values = test.ParamValues;
			string separator = ",";

			// For the 2.4 provider, surrounding quotes are stripped from string arguments and ", "
			// separates the arguments. For example, values "a" and 1 give Name(a, 1), while other
			// providers give Name("a",1). values is the same array as test.ParamValues, so the
			// stripped strings also replace the stored values.
			if (provider == nUnitProvider24) {
				for (int i = 0; i < values.Length; i++) {
					if (string.Compare(test.ParamTypes[i], "System.String") == 0) {
						string t = values[i];
						if (t.StartsWith("\""))
							t = t.Remove(0, 1);
						if (t.EndsWith("\""))
							t = t.Remove(t.Length - 1, 1);
						values[i] = t;
					}
				}
				separator = ", ";
			}
			string fullName = test.FullName;
			string paramValues = string.Join(separator, values);

			test.NativeName = string.Format("{0}({1})", fullName, paramValues);
		}


		/// <summary>
		/// Checks the built assembly's .config first, then the first App.config (case-insensitive)
		/// among the project files. Only that first App.config is consulted.
		/// </summary>
		private bool SupportOldStyleTests(DevExpress.CodeRush.StructuralParser.IProjectElement project) {
			if (project == null || project.AllFiles == null)
				return false;
			string assembly = DevExpress.CodeRush.Core.Testing.AssemblySearcher.FindByProjectName(project.FullName);
			if (ConfigContainsOldStypeTags(assembly + ".config"))
				return true;
			foreach (DevExpress.CodeRush.StructuralParser.SourceFile file in project.AllFiles) {
				if (string.Compare(Path.GetFileName(file.Name), "App.config", true) == 0)
					return ConfigContainsOldStypeTags(file.Name);
			}
			return false;
		}

		/// <summary>
		/// The first add element whose key is OldStyleTestCases decides the result: true only when
		/// its value is "true", ignoring case. A missing file, unparseable XML or any other error
		/// gives false.
		/// </summary>
		private bool ConfigContainsOldStypeTags(string file) {
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
				return false;
			try {
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				XmlNodeList nodes = doc.SelectNodes("configuration/NUnit/TestCaseBuilder/add");
				foreach (XmlNode node in nodes) {
					XmlAttribute key = node.Attributes["key"];
					if (key != null && string.Compare(key.Value, "OldStyleTestCases", true) == 0) {
						XmlAttribute value = node.Attributes["value"];
						return value != null && string.Compare(value.Value, "true", true) == 0;
					}
				}
			} catch {
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Resolves the executor as UnitTesting\CR_NUnitTesting&lt;major&gt;&lt;minor&gt;.dll
		/// beside this plug-in's assembly, for example CR_NUnitTesting30.dll for 3, 0. The test
		/// assembly is loaded, and its folder and the framework folder are added to the resolver,
		/// before the executor type is instantiated. Every failure is logged and returns null.
		/// </summary>
		private static DevExpress.CodeRush.Core.Testing.IUnitTestNativeExecutor GetExecutor(int major, int minor, ExecuteTestData data) {
			string executorName = string.Format("CR_NUnitTesting{0}{1}.dll", major, minor);
			string executorPath = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "UnitTesting"), executorName);
			if (!File.Exists(executorPath)) {
				LogException(data.Listener, "Not fount nunit executor for version {0}{1}", major, minor);
				return null;
			}
			if (!Directory.Exists(data.FrameworkPath)) {
				LogException(data.Listener, "Couldn't found framework directory '{0}'", data.FrameworkPath);
				return null;
			}
			
			UnitTestAssemblyResolver.Load(data.AssemblyLocation);
			UnitTestAssemblyResolver.AddPath(Path.GetDirectoryName(data.AssemblyLocation));
			UnitTestAssemblyResolver.AddPath(data.FrameworkPath);
			
			System.Runtime.Remoting.ObjectHandle o = Activator.CreateInstance(UnitTestAssemblyResolver.Load(executorPath).FullName, "CR_NUnitTesting.Executor");
			if (o == null) {
				LogException(data.Listener, "Can't create CR_NUnitTesting.Executor for version {0}{1}", major, minor);
				return null;
			}
			IUnitTestNativeExecutor instance = o.Unwrap() as IUnitTestNativeExecutor;
			if (instance == null) {
				LogException(data.Listener, "Executor doesn't implement interface IUnitTestNativeExecutor");
			}
			return instance;
		}
		/// <summary>
		/// Failures surface only through the listener; when no executor is available, nothing runs
		/// and nothing is thrown.
		/// </summary>
		private static void Execute(int major, int minor, ExecuteTestData data) {
			IUnitTestNativeExecutor executor = GetExecutor(major, minor, data);
			if (executor != null)
				executor.Execute(data);
		}

		/// <summary>
		/// Without args, the text is used verbatim rather than passed through string.Format, so
		/// braces in it cannot cause a format error. A null listener silently drops the message.
		/// </summary>
		private static void LogException(IUnitTestExecuteListener listener, string format, params object[] args) {
			if (listener == null)
				return;
			if (args == null || args.Length == 0)
				listener.LogException(new Exception(format));
			else
				listener.LogException(new Exception(string.Format(format, args)));
		}

		/// <summary>
		/// Every named assembly must exist as name.dll in path with exactly the given major.minor
		/// version. An empty name list passes.
		/// </summary>
		private bool AssembliesExists(int major, int minor, string path, params string[] assemblies) {
			if (string.IsNullOrEmpty(path) || assemblies == null)
				return false;
			if (!Directory.Exists(path))
				return false;
			foreach (string name in assemblies) {
				string file = Path.Combine(path, name + ".dll");
				if (!File.Exists(file))
					return false;
				AssemblyName an = AssemblyName.GetAssemblyName(file);
				if (an.Version.Major != major || an.Version.Minor != minor)
					return false;
			}
			return true;
		}
		#region 3.0

		private string nUnitProvider30_FindFrameworkPath() {
			// A cap of 3.3.9999.9999 restricts the search to NUnit 3.0–3.3.
			return GetNunit3xPath(new Version(3, 3, 9999, 9999));
		}

		/// <summary>
		/// Registry values under the Engine key are named by version. The highest parseable version
		/// not above maximum is chosen. Its value's directory plus
		/// framework\&lt;version&gt;\net-4.0 is returned if that folder exists; for version 3.2.0
		/// that is &lt;dir&gt;\framework\3.2.0\net-4.0. Otherwise the solution's references decide.
		/// </summary>
		private static string GetNunit3xPath(Version maximum) {
			//find from registry 
			//use reference version
			RegistryKey root = Registry.LocalMachine;
			string keyName = @"Software\nunit.org\Engine";
			using (RegistryKey node = root.OpenSubKey(keyName, false))
			if (node != null) {
				Version version = null;
				foreach (string str in node.GetValueNames()) {
					if (Version.TryParse(str, out Version t)) {
						if (version == null || version < t) {
							if (t <= maximum)
								version = t;
						}
					}
				}
				if (version != null) {
					string dir = node.GetValue(version.ToString()) as string;
					if (!string.IsNullOrEmpty(dir)) {
						string path = Path.Combine(Path.GetDirectoryName(dir), "framework", version.ToString(), "net-4.0");
						if (Directory.Exists(path))
							return path;
					}
				}
			}
			return GetFrameworkPathFromReference(maximum);
		}
		/// <summary>
		/// Returns the folder of the first NUnit.Framework reference in the active solution whose
		/// version parses and is within maximum, or an empty string.
		/// </summary>
		private static string GetFrameworkPathFromReference(Version maximum) {
			foreach (ProjectElement pe in CodeRush.Source.ActiveSolution.ProjectElements) {
				if (pe == null)
					continue;
				foreach (object r in pe.AssemblyReferences) {
					AssemblyReference ar = r as AssemblyReference;
					if (ar == null || string.Compare(ar.Name, "NUnit.Framework", true) != 0)
						continue;
					if (Version.TryParse(ar.Version, out Version v) && v <= maximum)
						return Path.GetDirectoryName(ar.FilePath);
				}
			}
			return string.Empty;
		}
		private void nUnitProvider30_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
			AssemblyReference reference = ea.GetAssemblyReference("NUnit.Framework");
			if (reference == null)
				return;
			// Accepts 3.0 through 3.3. With no reference, Supported is left as it was rather than
			// cleared.
			ea.Supported = reference.MajorVersion == 3 && reference.MinorVersion >= 0 && reference.MinorVersion < 4;
		}

		private bool nUnitProvider30_CanExecute(CanExecuteEventArgs args) {
			return args.CheckFrameworkAssemblies(3, 0, true, "nunit.framework.dll");
		}

		#endregion

		#region 3.4

		private string nUnitProvider34_FindFrameworkPath() {
			// An effectively unbounded cap, so the newest registered or referenced NUnit 3 is
			// taken.
			return GetNunit3xPath(new Version(9999, 9999, 9999, 9999));
		}

		private void nUnitProvider34_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
			// Accepts 3.4 and any later version.
			IsReferencedAssembly(ea, 3, 4, true);
		}
		#endregion
	}
}
