/*
 * Registers two CodeRush unit test providers, one for MbUnit 2.4 and one for MbUnit 3.x (run
 * through Gallio), and answers the testing engine's events for each: whether a project is
 * supported, whether a type is a fixture, whether a method is a test (with description and
 * categories), where the framework lives and whether tests can run. Running tests loads a
 * version-specific executor assembly from a UnitTesting folder next to this plug-in and hands it
 * the ExecuteTestData. The 3.x CanExecute handler stores the Gallio path in a field that
 * SolutionDataFormed later publishes, so that property is only added after CanExecute has found a
 * path.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Runtime.Remoting;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using IOPath = System.IO.Path;
using Microsoft.Win32;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using IOFile = System.IO.File;
using IODirectory = System.IO.Directory;
using IOAssembly = System.Reflection.Assembly;

namespace CR_MbUnitTesting {
	public class MbUnitExtension : StandardPlugIn {
		#region Constants
		/// <summary>
		/// Name of the named attribute parameter read by RetrieveDescription, and the attribute
		/// whose text is the fallback description in the 3.x provider.
		/// </summary>
		const string STR_Description = "Description";
		/// <summary>
		/// Property key under which the Gallio path is added to the solution data.
		/// </summary>
		const string STR_FrameworkFolder = "FrameworkFolder";
		#endregion

		/// <summary>
		/// Written by mbUnitProvider32_CanExecute and read by ehUnitProvider32_SolutionDataFormed;
		/// null or empty means no FrameworkFolder property is added.
		/// </summary>
		string gallioBundleInstallPath;

		private IContainer components;
		private UnitTestProvider mbUnitProvider24;
		private UnitTestProvider mbUnitProvider32;

		public MbUnitExtension() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-style setup: both providers get their names and event handlers between
		/// BeginInit and EndInit, and only the 3.x provider sets Need4Framework.
		/// </summary>
		private void InitializeComponent() {
			this.mbUnitProvider24 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			this.mbUnitProvider32 = new DevExpress.CodeRush.Core.Testing.UnitTestProvider();
			((System.ComponentModel.ISupportInitialize)(this.mbUnitProvider24)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mbUnitProvider32)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// mbUnitProvider24
			// 
			this.mbUnitProvider24.Description = "";
			this.mbUnitProvider24.ProviderName = "MbUnit24";
			this.mbUnitProvider24.Register = true;
			this.mbUnitProvider24.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.mbUnitProvider24_IsTestFixture);
			this.mbUnitProvider24.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.mbUnitProvider24_FindFrameworkPath);
			this.mbUnitProvider24.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.mbUnitProvider24_CheckTestMethod);
			this.mbUnitProvider24.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.mbUnitProvider24_CanExecute);
			this.mbUnitProvider24.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.mbUnitProvider24_IsProjectSupported);
			// 
			// mbUnitProvider32
			// 
			this.mbUnitProvider32.Description = "";
			this.mbUnitProvider32.ProviderName = "MbUnit32";
			this.mbUnitProvider32.Need4Framework = true;
			this.mbUnitProvider32.Register = true;
			this.mbUnitProvider32.IsTestFixture += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsTestFixtureEventHandler(this.mbUnitProvider32_IsTestFixture);
			this.mbUnitProvider32.FindFrameworkPath += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.FindFrameworkPathHandler(this.mbUnitProvider32_FindFrameworkPath);
			this.mbUnitProvider32.CheckTestMethod += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CheckTestMethodEventHandler(this.mbUnitProvider32_CheckTestMethod);
			this.mbUnitProvider32.CanExecute += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.CanExecuteHandler(this.mbUnitProvider32_CanExecute);
			this.mbUnitProvider32.IsProjectSupported += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.IsProjectSupportedEventHandler(this.mbUnitProvider32_IsProjectSupported);
			this.mbUnitProvider32.SolutionDataFormed += new DevExpress.CodeRush.Core.Testing.UnitTestProvider.SolutionDataFormedEventHandler(this.ehUnitProvider32_SolutionDataFormed);
			((System.ComponentModel.ISupportInitialize)(this.mbUnitProvider24)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mbUnitProvider32)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#region Lifetime
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			InitTestProviders();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// The execute delegates are attached here, at plug-in initialization, rather than in
		/// InitializeComponent.
		/// </summary>
		void InitTestProviders() {
			mbUnitProvider24.ExecuteTestsHandler = delegate(ExecuteTestData data) {
				Execute24(data);
			};
			mbUnitProvider32.ExecuteTestsHandler = delegate(ExecuteTestData data) {
				Execute32(data);
			};
		}

		/// <summary>
		/// Prefers the default value of HKLM\SOFTWARE\MbUnit plus "bin" (a value of "Tools" gives
		/// "Tools\bin"); if that key or value is absent or reading throws, it falls back to an
		/// MbUnit2 folder inside the Gallio path. Returns an empty string when neither is found.
		/// </summary>
		static string GetInstallDir2() {
			const string RegistryInstallRoot = @"SOFTWARE\MbUnit";

			try {
				RegistryKey registryPath = Registry.LocalMachine.OpenSubKey(RegistryInstallRoot, false);
				if(registryPath != null) {
					// An empty value name asks Registry.GetValue for the key's default value.
					string softwarePath = Registry.GetValue(registryPath.Name, "", null) as string;
					if (!string.IsNullOrEmpty(softwarePath))
						return IOPath.Combine(softwarePath, "bin");
				}
			} catch(Exception ex) {
				Log.SendException(ex);
			}

			string gallioPath = GetInstallDir3();
			// GetInstallDir3 returns an empty string when nothing is found, and Directory.Exists
			// of an empty string is false, so that case ends here.
			if(!IODirectory.Exists(gallioPath)) {
				return string.Empty;
			}

			string path = IOPath.Combine(gallioPath, "MbUnit2");
			if(IODirectory.Exists(path)) {
				return path;
			}

			return string.Empty;
		}

		/// <summary>
		/// Uses the first subkey of HKLM\SOFTWARE\Gallio.org\Gallio whose name starts with "3.", in
		/// the order GetSubKeyNames returns, and reads its InstallationFolder value plus "bin"; any
		/// failure is logged and yields an empty string.
		/// </summary>
		static string GetFromRegistry() {
			const string RegistryInstallRoot = @"SOFTWARE\Gallio.org\Gallio";
			try {
				RegistryKey registryPath = Registry.LocalMachine.OpenSubKey(RegistryInstallRoot, false);
				if(registryPath == null) {
					return string.Empty;
				}
				RegistryKey gallioVersionKey = null;
				string[] versionKeyNames = registryPath.GetSubKeyNames();
				foreach(string versionKeyName in versionKeyNames) {
					// First match wins: with both "3.1" and "3.2" present, whichever is listed
					// first is used.
					if(versionKeyName.StartsWith("3.")) {
						gallioVersionKey = registryPath.OpenSubKey(versionKeyName);
						break;
					}
				}
				if(gallioVersionKey != null) {
					string softwarePath = gallioVersionKey.GetValue("InstallationFolder", null) as string;
					if(!string.IsNullOrEmpty(softwarePath))
						return IOPath.Combine(softwarePath, "bin");
				}
			} catch(Exception ex) {
				Log.SendException(ex);
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the bin folder of the first installed NuGet package whose Id equals
		/// "GallioBundle" exactly, or an empty string.
		/// </summary>
		static string GetFromNugetPackages() {
			var packages = DevExpress.CodeRush.Core.CodeRush.NuGet.GetInstalledPackages();
			if(packages == null) {
				return string.Empty;
			}
			foreach(var packageMetadata in packages) {
				if(packageMetadata.Id == "GallioBundle") {
					return IOPath.Combine(packageMetadata.InstallPath, "bin");
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The NuGet package takes priority; the registry is read only when no package path was
		/// found.
		/// </summary>
		static string GetInstallDir3() {
			string gallioPath = GetFromNugetPackages();
			if(string.IsNullOrEmpty(gallioPath)) {
				gallioPath = GetFromRegistry();
			}
			return gallioPath;
		}

		/// <summary>
		/// No assembly file name is passed, so the Gallio.dll comparison in GetExecutor is skipped
		/// for 2.4.
		/// </summary>
		static void Execute24(ExecuteTestData data) {
			IUnitTestNativeExecutor executor = GetExecutor(data, "2", null);
			if (executor != null)
				executor.Execute(data);
		}
		static void Execute32(ExecuteTestData data) {
			IUnitTestNativeExecutor executor = GetExecutor(data, "3", "Gallio.dll");
			if (executor != null)
				executor.Execute(data);
		}

		/// <summary>
		/// Builds the executor path from the version, e.g. "3" gives
		/// UnitTesting\CR_MbUnitTesting3.dll beside the executing assembly, loads it, registers the
		/// test assembly's folder and the framework path with the resolver, then creates
		/// CR_MbUnitTesting.Executor. Each failure reports to the listener when there is one and
		/// returns null, so callers just skip execution.
		/// </summary>
		static IUnitTestNativeExecutor GetExecutor(ExecuteTestData data, string version, string assemblyFileName) {
			if(data == null)
				return null;

			IUnitTestExecuteListener listener = data.Listener;
			string assemblyName = string.Format("CR_MbUnitTesting{0}.dll", version);
			string location = IOPath.Combine(IOPath.Combine(IOPath.GetDirectoryName(IOAssembly.GetExecutingAssembly().Location), "UnitTesting"), assemblyName);
			if(!IOFile.Exists(location)) {
				if(listener != null)
					listener.ErrorOutput("Not found MbUnit executor");
				return null;
			}
			IOAssembly assembly = UnitTestAssemblyResolver.Load(location);
			string assemblyLocation = IOPath.GetDirectoryName(data.AssemblyLocation);
			UnitTestAssemblyResolver.AddPath(assemblyLocation);
			// When the test folder holds a byte-identical copy of the named framework file, the
			// framework path is removed from the resolver first; the next step adds it again in
			// either case.
			if (!string.IsNullOrEmpty(assemblyFileName)) {
				string filename = IOPath.Combine(assemblyLocation, assemblyFileName);
				if (IOFile.Exists(filename) && CompareFiles(filename, IOPath.Combine(data.FrameworkPath, assemblyFileName))) {
					UnitTestAssemblyResolver.RemovePath(data.FrameworkPath);
				}
			}
			UnitTestAssemblyResolver.AddPath(data.FrameworkPath);
			// Creates the executor by assembly full name and type name; the result must be
			// unwrapped and cast before use.
			ObjectHandle objectHandle = Activator.CreateInstance(assembly.FullName, "CR_MbUnitTesting.Executor");
			if(objectHandle == null) {
				if(listener != null)
					listener.LogException(new Exception("Can't create CR_MbUnitTesting.Executor"));
				return null;
			}
			IUnitTestNativeExecutor executor = objectHandle.Unwrap() as IUnitTestNativeExecutor;
			if(executor == null) {
				if(listener != null)
					listener.LogException(new Exception("Executor doesn't implement interface IUnitTestNativeExecutor"));
				return null;
			}
			return executor;
		}

		/// <summary>
		/// Identical path strings count as equal without opening anything; files of different
		/// length are unequal; otherwise bytes are read in step until they differ or both return -1
		/// at the end. Two identical 3-byte files end with both reads at -1, so the difference is 0
		/// and the result is true. Any exception, such as a missing file, gives false.
		/// </summary>
		static bool CompareFiles(string file1, string file2) {
			try {
				if (file1 == file2) {
					return true;
				}
				int file1byte, file2byte;
				System.IO.FileStream fs1 = new System.IO.FileStream(file1, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				System.IO.FileStream fs2 = new System.IO.FileStream(file2, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				if (fs1.Length != fs2.Length) {
					fs1.Close();
					fs2.Close();
					return false;
				}
				do {
					file1byte = fs1.ReadByte();
					file2byte = fs2.ReadByte();
				}
				while ((file1byte == file2byte) && (file1byte != -1));
				fs1.Close();
				fs2.Close();
				return ((file1byte - file2byte) == 0);
			} catch {
				return false;
			}
		}

		#region MbUnit24
		/// <summary>
		/// Positional attribute text wins; otherwise the value of a named Description parameter is
		/// used; null when the attribute is null or neither is present.
		/// </summary>
		string RetrieveDescription(UnitTestEventArgs ea, IAttributeElement testAttr) {
			if (testAttr == null)
				return null;
			string attrValue = ea.GetAttributeText(testAttr);
			if (!string.IsNullOrEmpty(attrValue))
				return attrValue;
			foreach (KeyValuePair<string, string> kvp in ea.GetNamedParameters(testAttr, true)) {
				if (kvp.Key == STR_Description)
					return kvp.Value;
			}
			return null;
		}

		bool HasAttribute(IsTestFixtureEventArgs ea, string attrName, ITypeElement type) {
			return ea.GetAttribute("MbUnit.Framework", attrName, type) != null;
		}

		/// <summary>
		/// True when the type carries any of these six MbUnit.Framework attributes.
		/// </summary>
		bool IsTextFixture(IsTestFixtureEventArgs ea, ITypeElement type) {
			return HasAttribute(ea, "Row", type) ||
			HasAttribute(ea, "TestSuiteFixture", type) ||
			HasAttribute(ea, "TestFixture", type) ||
			HasAttribute(ea, "CollectionIndexingFixture", type) ||
			HasAttribute(ea, "DataFixture", type) ||
			HasAttribute(ea, "EnumerationFixture", type);
		}

		/// <summary>
		/// Collects categories from the given type and then from each type returned by
		/// GetBaseTypes.
		/// </summary>
		void AddCategories(AddTestMethodEventArgs ea, string attrName, ITypeElement type) {
			if (ea == null || type == null)
				return;
			ea.AddCategoriesFromAttributes("MbUnit.Framework", attrName, type);
			ITypeElement[] baseTypes = type.GetBaseTypes();
			if (baseTypes == null)
				return;
			foreach (var baseType in baseTypes) {
				ea.AddCategoriesFromAttributes("MbUnit.Framework", attrName, baseType);
			}
		}

		/// <summary>
		/// A RepeatTest attribute rules the method out even when it also has Test; unlike the 3.x
		/// handler, IsTestMethod is never reset to false here.
		/// </summary>
		void mbUnitProvider24_CheckTestMethod(object sender, AddTestMethodEventArgs ea) {
			IMethodElement method = ea.Method as IMethodElement;
			if (method == null)
				return;

			// Skip repeatable test methods
			if (ea.GetAttribute("MbUnit.Framework", "RepeatTest", method) != null)
				return;

			IAttributeElement methodAttr = ea.GetAttribute("MbUnit.Framework", "Test", method);
			if (methodAttr != null) {
				ea.IsTestMethod = true;
				string desc = RetrieveDescription(ea, methodAttr);
				if (!string.IsNullOrEmpty(desc))
					ea.Description = desc;

				ea.AddCategoriesFromAttributes("MbUnit.Framework", "TestCategory", method);
				ea.AddCategoriesFromAttributes("MbUnit.Framework", "TestCategory", ea.Fixture);
			}
		}

		/// <summary>
		/// Only public types with TestSuiteFixture or TestFixture qualify; base types are not
		/// checked for 2.4.
		/// </summary>
		void mbUnitProvider24_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
			ea.TypeIsTestFixture = false;
			// Check public classes only
			if (ea.Type.Visibility != MemberVisibility.Public)
				return;

			if (ea.GetAttribute("MbUnit.Framework", "TestSuiteFixture", ea.Type) != null) {
				ea.TypeIsTestFixture = true;
				return;
			}
			if (ea.GetAttribute("MbUnit.Framework", "TestFixture", ea.Type) != null) {
				ea.TypeIsTestFixture = true;
				return;
			}
		}

		void mbUnitProvider24_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
			ea.Supported = false;
			AssemblyReference ar = ea.GetAssemblyReference("MbUnit.Framework");
			if (ar == null) {
				return;
			}
			// Only version 2.4 exactly is supported, so a 2.5 or 3.0 reference leaves Supported
			// false.
			ea.Supported = ((ar.MajorVersion == 2) && (ar.MinorVersion == 4));
		}

		bool mbUnitProvider24_CanExecute(CanExecuteEventArgs args) {
			return args.CheckFrameworkAssemblies("MbUnit.Framework");
		}

		string mbUnitProvider24_FindFrameworkPath() {
			return GetInstallDir2();
		}
		#endregion

		#region MbUnit32
		/// <summary>
		/// If all five framework assemblies are found, their FrameworkPath is used; otherwise the
		/// NuGet or registry Gallio path is tried, and execution is allowed only if that path is
		/// non-empty.
		/// </summary>
		bool mbUnitProvider32_CanExecute(CanExecuteEventArgs args) {
			if(args.CheckFrameworkAssemblies("MbUnit", "Gallio", "Gallio.Icarus.XmlSerializers", "Gallio.XmlSerializers", "Gallio.UI")) {
				gallioBundleInstallPath = args.FrameworkPath;
				return true;
			}
			gallioBundleInstallPath = GetInstallDir3();
			return !string.IsNullOrEmpty(gallioBundleInstallPath);
		}
		void ehUnitProvider32_SolutionDataFormed(object sender, DevExpress.CodeRush.Core.Testing.SolutionDataFormedEventArgs ea) {
			if(!string.IsNullOrEmpty(gallioBundleInstallPath)) {
				ea.Addroperty(STR_FrameworkFolder, gallioBundleInstallPath);
			}
		}
		/// <summary>
		/// Any of five data-driven attributes makes a candidate test, but a static or dynamic test
		/// factory attribute cancels that; for example Row plus StaticTestFactory without Test is
		/// not a test. The description is the Name attribute text, else the Description attribute
		/// text, and categories come from the method, the project's assembly attributes, the
		/// fixture and its base types.
		/// </summary>
		void mbUnitProvider32_CheckTestMethod(object sender, AddTestMethodEventArgs ea) {
			ea.IsTestMethod = false;
			IMethodElement method = ea.Method as IMethodElement;
			if (method == null)
				return;

			bool isCandidateTestMethod = ea.GetAttribute("MbUnit.Framework", "RepeatTest", method) != null
				|| ea.GetAttribute("MbUnit.Framework", "CombinatorialTest", method) != null
				|| ea.GetAttribute("MbUnit.Framework", "IntIndexerProvider", method) != null
				|| ea.GetAttribute("MbUnit.Framework", "CopyToProvider", method) != null
				|| ea.GetAttribute("MbUnit.Framework", "Row", method) != null;

			if((ea.GetAttribute("MbUnit.Framework", "StaticTestFactory", method) != null) || (ea.GetAttribute("MbUnit.Framework", "DynamicTestFactory", method) != null)) {
				isCandidateTestMethod = false;
			}

			if (ea.GetAttribute("MbUnit.Framework", "Test", method) == null && !isCandidateTestMethod)
				return;
			ea.IsTestMethod = true;
			ea.IsCandidateTestMethod = isCandidateTestMethod;
			string testDescription = ea.GetAttributeText("MbUnit.Framework", "Name", method);
			if (string.IsNullOrEmpty(testDescription))
				testDescription = ea.GetAttributeText("MbUnit.Framework", STR_Description, method);
			ea.Description = testDescription;
			ea.AddCategoriesFromAttributes("MbUnit.Framework", "Category", method);
			ea.AddCategoriesFromAssemblyAttributes("MbUnit.Framework", "Category", method.Project);
			AddCategories(ea, "Category", ea.Fixture);
		}

		string mbUnitProvider32_FindFrameworkPath() {
			return GetInstallDir3();
		}

		/// <summary>
		/// Supported is only ever set to true here; without either reference it keeps its incoming
		/// value.
		/// </summary>
		void mbUnitProvider32_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
			if(ea.ReferencesAssembly("Gallio") || ea.ReferencesAssembly("MbUnit"))
				ea.Supported = true;
		}

		/// <summary>
		/// Public types qualify through their own fixture attributes or through those of any base
		/// type resolved with ea.Resolver.
		/// </summary>
		void mbUnitProvider32_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
			ea.TypeIsTestFixture = false;
			// Check public classes only
			if (ea.Type.Visibility != MemberVisibility.Public)
				return;
			if (IsTextFixture(ea, ea.Type)) {
				ea.TypeIsTestFixture = true;
				return;
			}
			ITypeElement[] baseTypes = ea.Type.GetBaseTypes(ea.Resolver);
			if (baseTypes == null || baseTypes.Length == 0)
				return;
			foreach (ITypeElement baseType in baseTypes) {
				if (IsTextFixture(ea, baseType)) {
					ea.TypeIsTestFixture = true;
					return;
				}
			}
		}
		#endregion
	}
}
