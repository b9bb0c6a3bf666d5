/*
 * Adds xUnit.net support to the host's unit-testing framework through six test providers, each
 * tied to a range of xUnit versions. The handlers decide whether a project references a matching
 * xunit or xunit.core version, which types are fixtures, and which methods are tests (Fact or
 * Theory, with DisplayName and Trait data). For the 2.x providers, xUnitProvider2_CanExecute finds
 * the runner assemblies and stores their folders in a shared field.
 * XUnitProvider2_SolutionDataFormed writes those folders out as numbered properties, and
 * GetAdditionalFolders reads them back when tests run. Running tests loads a version-specific
 * executor assembly from a UnitTesting folder next to this plug-in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.NuGet;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Collections;

namespace CR_xUnitTesting {
   public partial class xUnitExtension : StandardPlugIn {
      /// <summary>
      /// Prefix for numbered property keys such as "FrameworkFolder0" and "FrameworkFolder1"; the
      /// writer and the reader must both start at index 0 with no gaps.
      /// </summary>
      const string STR_FrameworkFolder = "FrameworkFolder";

      /// <summary>
      /// Holds the designer-created components; Dispose releases it.
      /// </summary>
      private IContainer components;
      /// <summary>
      /// The provider fields are assigned by InitializeComponent; the suffix matches the version
      /// string passed to Execute, except that xUnitProvider2 runs with "20".
      /// </summary>
      private UnitTestProvider xUnitProvider15;
      private UnitTestProvider xUnitProvider16;
      private UnitTestProvider xUnitProvider18;
      private UnitTestProvider xUnitProvider19;
      private UnitTestProvider xUnitProvider2;
      private UnitTestProvider xUnitProvider21;

      public xUnitExtension() {
         InitializeComponent();
      }

      /// <summary>
      /// InitTestProvider needs the provider fields that the constructor's InitializeComponent call
      /// created.
      /// </summary>
      public override void InitializePlugIn() {
         base.InitializePlugIn();
         InitTestProvider();
      }
      #region FinalizePlugIn
      public override void FinalizePlugIn() {
         base.FinalizePlugIn();
      }
      #endregion
      /// <summary>
      /// The 1.x providers run with no extra folders; the 2.x providers also pass the runner
      /// folders recorded in the test data.
      /// </summary>
      void InitTestProvider() {
         xUnitProvider15.ExecuteTestsHandler = (data) => Execute(data, "15");
         xUnitProvider16.ExecuteTestsHandler = (data) => Execute(data, "16");
         xUnitProvider18.ExecuteTestsHandler = (data) => Execute(data, "18");
         xUnitProvider19.ExecuteTestsHandler = (data) => Execute(data, "19");

         xUnitProvider2.ExecuteTestsHandler = (data) => {
            var folders = GetAdditionalFolders(data);
            Execute(data, "20", folders);
         };

         xUnitProvider21.ExecuteTestsHandler = (data) => {
            var folders = GetAdditionalFolders(data);
            Execute(data, "21", folders);
         };
      }

      bool IsTestMethod(IMethodElement method, UnitTestEventArgs ea) {
         IAttributeElement attr = null;
         return IsTestMethod(method, ea, out attr);
      }

      /// <summary>
      /// Checks for Fact in Xunit first, then Theory in Xunit.Extensions; the out value is the
      /// matching attribute, or null when the method is null or neither attribute is found.
      /// </summary>
      bool IsTestMethod(IMethodElement method, UnitTestEventArgs ea, out IAttributeElement attribute) {
         attribute = null;
         if(method == null)
            return false;
         attribute = ea.GetAttribute

             ("Xunit", "Fact", method, true);
         if(attribute == null) {
            // Support for xUnit.net v1.9
            attribute = ea.GetAttribute("Xunit.Extensions", "Theory", method, true);
         }
         return attribute != null;
      }

      /// <summary>
      /// Returns the first DisplayName named argument, so [Fact(DisplayName = "Adds")] yields
      /// "Adds"; gives null when either argument is null or no DisplayName is set.
      /// </summary>
      string RetriveDescription(IAttributeElement factAttr, UnitTestEventArgs ea) {
         if(factAttr == null || ea == null)
            return null;
         foreach(KeyValuePair<string, string> item in ea.GetNamedParameters(factAttr, true)) {
            var key = item.Key;
            if(key == "DisplayName")
               return item.Value;
         }
         return null;
      }
      /// <summary>
      /// Accepts only an exact major.minor match on the "xUnit" reference.
      /// </summary>
      void IsProjectSupported(IsProjectSupportedEventArgs ea, int major, int minor)
      {
         IsProjectSupported(ea, major, minor, false);
      }

      /// <summary>
      /// Supported stays false when the reference is missing. With supportHighter, later versions
      /// are also accepted: for 1.9, a reference of 2.0 passes because 2 &gt; 1, while 1.8 fails.
      /// </summary>
      void IsProjectSupported(IsProjectSupportedEventArgs ea, int major, int minor, bool supportHighter, string assemblyName = "xUnit")
      {
         ea.Supported = false;
         AssemblyReference reference = ea.GetAssemblyReference(assemblyName);
         if (reference == null)
            return;
         ea.Supported = reference.MajorVersion == major && reference.MinorVersion == minor;
         if (!ea.Supported && supportHighter)
         {
            ea.Supported = reference.MajorVersion > major || (reference.MajorVersion == major && reference.MinorVersion >= minor);
         }
      }

      /// <summary>
      /// Description is set only when a test attribute was found. Trait categories are read from
      /// both the method and its fixture, even for methods that are not tests.
      /// </summary>
      void xUnitProvider_CheckTestMethod(object sender, AddTestMethodEventArgs ea) {
         IMethodElement method = ea.Method as IMethodElement;
         IAttributeElement factAttr;
         ea.IsTestMethod = IsTestMethod(method, ea, out factAttr);
         if (factAttr != null) {
            ea.Description = RetriveDescription(factAttr, ea);
         }
         ea.AddCategoriesFromAttributes("Xunit", "Trait", method);
         ea.AddCategoriesFromAttributes("Xunit", "Trait", ea.Fixture);
      }

      /// <summary>
      /// Walks from the type up through its base types, stopping before System.Object, so inherited
      /// test methods also make a derived type a fixture. It stops at the first method that the
      /// provider accepts and that carries a test attribute. If the sender is not a provider, the
      /// flag is left unchanged.
      /// </summary>
      void xUnitProvider_IsTestFixture(object sender, IsTestFixtureEventArgs ea) {
         UnitTestProvider provider = sender as UnitTestProvider;
         if (provider == null)
            return;
         ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Method);
         for (ITypeElement currentType = ea.Type; currentType != null && currentType.FullName != "System.Object"; currentType = currentType.GetBaseType()) {
            foreach (IMethodElement child in currentType.GetElementEnumerator(filter)) {
               if (provider.QualifiesAsTestMethod(child) && IsTestMethod(child, ea)) {
                  ea.TypeIsTestFixture = true;
                  return;
               }
            }
         }
      }

      void xUnitProvider_IsProjectSupported15(object sender, IsProjectSupportedEventArgs ea) {
         IsProjectSupported(ea, 1, 5);
      }

      bool xUnitProvider_CanExecute(CanExecuteEventArgs args)
      {
         // Execution needs xunit.runner.utility among the framework assemblies.
         return args.CheckFrameworkAssemblies(new[] { "xunit.runner.utility" });
      }

      /// <summary>
      /// Name matching ignores case, and a reference counts only if its file path is set and the
      /// file exists on disk; the first such reference wins.
      /// </summary>
      string FindInAssemblyReferences(string name, NodeList assemblyReferences)
      {
         foreach (var assemblyReference in assemblyReferences)
         {
            var reference = assemblyReference as AssemblyReference;
            if (reference != null && string.Compare(reference.Name, name, true) == 0 &&
                !string.IsNullOrEmpty(reference.FilePath) && File.Exists(reference.FilePath))
               return reference.FilePath;
         }
         return null;
      }

      /// <summary>
      /// Looks only beside the core assembly: for corePath C:\lib\xunit.core.dll and name
      /// xunit.abstractions, it checks C:\lib\xunit.abstractions.dll.
      /// </summary>
      string FindNear(ProjectElement projectElement, string corePath, string name) {
         string dir = Path.GetDirectoryName(corePath);
         string search = name + ".dll";
         string result = Path.Combine(dir, search);
         if (File.Exists(result))
            return result;
         return null;
      }

      /// <summary>
      /// Stops at the first package whose Id equals the name, ignoring case, and returns that
      /// package's search result even if it is null.
      /// </summary>
      string FindInInstalledPackages(IEnumerable<IPackageMetadata> installedPackages, string name)
      {
         foreach (var item in installedPackages)
         {
            if (string.Compare(item.Id, name, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               return FindInDirectory(item.InstallPath, name);
            }
         }
         return null;
      }

      /// <summary>
      /// Searches packages whose Id starts with "xunit" (a case-sensitive check) in order. This
      /// finds an assembly that ships inside another xunit package.
      /// </summary>
      string FindNearInstalledPackages(IEnumerable<IPackageMetadata> installedPackages, string name)
      {
         foreach (var item in installedPackages)
         {
            if (item.Id != null && item.Id.StartsWith("xunit"))
            {
               string result = FindInDirectory(item.InstallPath, name);
               if (!string.IsNullOrEmpty(result))
               {
                  return result;
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Tries in order: the exact package, any xunit-prefixed package, then a "packages" folder
      /// next to the solution file. Returns null if the solution has no file path.
      /// </summary>
      string FindInNuGetPackages(IEnumerable<IPackageMetadata> installedPackages, string name)
      {
         var path1 = FindInInstalledPackages(installedPackages, name);
         if (!string.IsNullOrEmpty(path1))
            return path1;
         
         path1 = FindNearInstalledPackages(installedPackages, name);
         if (!string.IsNullOrEmpty(path1))
            return path1;

         var filePath = CodeRush.Source.ActiveSolution.FilePath;
         if (string.IsNullOrEmpty(filePath))
            return null;
         var parentDir = Path.GetDirectoryName(filePath);
         var packageDir = Path.Combine(parentDir, "packages");
         return FindInDirectory(packageDir, name);
      }

      /// <summary>
      /// Checks the directory itself, then every nested subdirectory. When several copies exist,
      /// the first one in the enumeration order wins. Returns null if the directory does not exist.
      /// </summary>
      private string FindInDirectory(string directory, string name)
      {
         DirectoryInfo dir = new DirectoryInfo(directory);
         if (!dir.Exists)
            return null;
         string search = name + ".dll";
         string result = Path.Combine(dir.FullName, search);
         if (File.Exists(result))
            return result;

         var subdirs = dir.GetDirectories("*.*", SearchOption.AllDirectories);
         foreach (var sub in subdirs)
         {
            result = Path.Combine(sub.FullName, search);
            if (File.Exists(result))
               return result;
         }

         return null;
      }

      /// <summary>
      /// Looks in project references first, then in NuGet locations, then beside the xunit.core
      /// file.
      /// </summary>
      string Find(ProjectElement projectElement, IEnumerable<IPackageMetadata> installedPackages, string name, string corePath) {
         var path1 = FindInAssemblyReferences(name, projectElement.AssemblyReferences);
         if (!string.IsNullOrEmpty(path1))
            return path1;
         path1 = FindInNuGetPackages(installedPackages, name);
         if (!string.IsNullOrEmpty(path1))
            return path1;
         return FindNear(projectElement, corePath, name);
      }
       

      /// <summary>
      /// Set by xUnitProvider2_CanExecute and read by XUnitProvider2_SolutionDataFormed; it is null
      /// after any failed check, so folders from an earlier project are not written.
      /// </summary>
      private List<string> frameworkFolders;

      bool xUnitProvider2_CanExecute(CanExecuteEventArgs args)
      {
         // Reset before any early return, so a failed check leaves no stale folders.
         frameworkFolders = null;

         if (args.Project == null)
            return false;

         var projectElement = args.Project;
         var coreFramework = FindInAssemblyReferences("xunit.core", projectElement.AssemblyReferences);
         if (string.IsNullOrEmpty(coreFramework))
            return false;
         // FrameworkPath is set here, even though a later lookup may still return false.
         args.FrameworkPath = Path.GetDirectoryName(coreFramework);

         List<string> files = new List<string>();
         var requreFrameworks = new List<string> { "xunit.execution.desktop", "xunit.runner.utility.desktop", "xunit.abstractions" };
         var installedPackages = CodeRush.NuGet.GetInstalledPackages();
         // All three assemblies are required; the first one that is not found makes the check
         // fail.
         foreach (var name in requreFrameworks)
         {
            var match = Find(projectElement, installedPackages, name, coreFramework);
            if (!string.IsNullOrEmpty(match))
               files.Add(match);
            else
               return false;
         }

         // Stores distinct folders only: if two assemblies sit in the same package folder, one
         // entry is kept.
         frameworkFolders = new List<string>();
         foreach (var file in files)
         {
            var folder = Path.GetDirectoryName(file);
            if (frameworkFolders.Contains(folder))
               continue;
            frameworkFolders.Add(folder);
         }


         return true;
      }

      void XUnitProvider2_SolutionDataFormed(object sender, SolutionDataFormedEventArgs ea)
      {
         if (frameworkFolders == null || frameworkFolders.Count == 0)
            return;

         int index = 0;
         foreach (var frameworkFolder in frameworkFolders)
         {
            // Writes keys from index 0 with no gaps, as GetAdditionalFolders expects.
            ea.Addroperty(STR_FrameworkFolder + index, frameworkFolder); 
            index++;
         }
      }


      /// <summary>
      /// Reads keys from index 0 until a value is empty or names a directory that does not exist;
      /// any later keys are ignored. Duplicate folders are skipped.
      /// </summary>
      static string[] GetAdditionalFolders(ExecuteTestData data)
      {
         var result = new List<string>();
         int index = 0;
         var text = data.GetProperty(STR_FrameworkFolder + index);
         while (!string.IsNullOrEmpty(text) && Directory.Exists(text))
         {
            if (!result.Contains(text))
               result.Add(text);
            index++;
            text = data.GetProperty(STR_FrameworkFolder + index);
         }
         return result.ToArray();
      }

      /// <summary>
      /// Accepts exactly 1.6, or exactly 1.7 as a fallback.
      /// </summary>
      void xUnitProvider_IsProjectSupported16(object sender, IsProjectSupportedEventArgs ea) {
          IsProjectSupported(ea, 1, 6);
          if (!ea.Supported)
             IsProjectSupported(ea, 1, 7);
      }

      void xUnitProvider18_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea) {
         IsProjectSupported(ea, 1, 8);
      }

      void xUnitProvider19_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea)
      {
         // Accepts 1.9 or any later version of the "xUnit" reference.
         IsProjectSupported(ea, 1, 9, true);
      }

      void xUnitProvider2_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea)
      {
         // Accepts only xunit.core 2.0.
         IsProjectSupported(ea, 2, 0, false, "xunit.core");
      }

      void xUnitProvider21_IsProjectSupported(object sender, IsProjectSupportedEventArgs ea)
      {
         // Accepts xunit.core 2.1 or later.
         IsProjectSupported(ea, 2, 1, true, "xunit.core");
      }

      /// <summary>
      /// Does nothing when no executor is obtained; GetExecutor reports any failure through the
      /// listener first.
      /// </summary>
      static void Execute(ExecuteTestData data, string version, params string[] folders)
      {
         var executor = GetExecutor(data, version, folders);
         if (executor != null)
            executor.Execute(data);
      }

      /// <summary>
      /// For version "21" the path is UnitTesting\CR_xUnitTesting21.dll next to this assembly. A
      /// null listener returns null without reporting anything. The framework path, the test
      /// assembly's folder and the extra folders are registered with the resolver before loading,
      /// so the executor can resolve its xUnit dependencies.
      /// </summary>
      static IUnitTestNativeExecutor GetExecutor(ExecuteTestData data, string version, params string[] folders) { 
         var exeName = string.Format("CR_xUnitTesting{0}.dll", version);
         var testingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         var unitTestDir = Path.Combine(testingDir, "UnitTesting");
         var exe = Path.Combine(unitTestDir, exeName);
         var listener = data.Listener;
         if (listener == null)
            return null;
         if (!File.Exists(exe)) {
            listener.ErrorOutput("Not fount xunit executor");
            return null;
         }

         UnitTestAssemblyResolver.AddPath(data.FrameworkPath);
         UnitTestAssemblyResolver.AddPath(Path.GetDirectoryName(data.AssemblyLocation));

         if (folders != null)
         {
            foreach (var folder in folders)
            {
               UnitTestAssemblyResolver.AddPath(folder);
            }
         }

         var asmName = UnitTestAssemblyResolver.Load(exe);
         
         // Creates the executor by type name inside the loaded assembly; the result is a handle
         // that must be unwrapped to get the object.
         var executorObject = Activator.CreateInstance(asmName.FullName, "CR_xUnitTesting.Executor");
         if (executorObject == null) {
            listener.LogException(new Exception("Can't create CR_xUnitTesting.Executor"));
            return null;
         }
         
         // The object must implement the native executor interface, or the listener gets an
         // exception.
         var executor = executorObject.Unwrap() as IUnitTestNativeExecutor;
         if (executor == null) {
            listener.LogException(new Exception("Executor doesn't implement interface IUnitTestNativeExecutor"));
            return null;
         }
         return executor;
      }

      /// <summary>
      /// Disposes the component container only when called with disposing true, then defers to the
      /// base class.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing && components != null) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
   }
}
