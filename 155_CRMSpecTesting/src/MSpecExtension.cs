/*
 * A CodeRush plug-in that connects Machine.Specifications to the unit test runner through three
 * providers, one for each framework range: 0.4, 0.5 to 0.6, and 0.7 or higher. Provider callbacks
 * decide whether a project is supported, whether a type is a fixture, and whether a field is a
 * test, and they also give each test a category. CanExecute and FindFrameworkPath callbacks find
 * the directory of the referenced framework. To run tests, it loads a version-specific executor
 * assembly from a UnitTesting folder next to this plug-in and passes the test data to it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting
{
  public partial class MSpecExtension : StandardPlugIn
  {
    /// <summary>
    /// Resolved field type names are compared to these exactly and case-sensitively; the `1 suffix
    /// is the generic arity marker for Behaves_like&lt;T&gt;.
    /// </summary>
    private const string STR_MachineSpecificationsIt = "Machine.Specifications.It";
    private const string STR_MachineSpecificationsBehavesLike = "Machine.Specifications.Behaves_like`1";

    /// <summary>
    /// Base of the executor file name; the version digits are appended directly, so major 0 and
    /// minor 7 give MSpecTestingExecutor07.dll.
    /// </summary>
    private const string STR_MSpecTestingExecutor = "MSpecTestingExecutor";
    private const string STR_ExecutorClassName = "CR_MSpecTesting.Executor";

    /// <summary>
    /// Used both as the assembly reference name, compared case-insensitively, and as the namespace
    /// passed to attribute lookups.
    /// </summary>
    private const string STR_MachineSpecifications = "Machine.Specifications";

    private IContainer components;
    /// <summary>
    /// One provider per framework range; this file assigns only their ExecuteTestsHandler, so the
    /// fields must already be set when InitTestProvider runs.
    /// </summary>
    private UnitTestProvider mSpecProvider04;
    private UnitTestProvider mSpecProvider05;
    private UnitTestProvider mSpecProvider07;

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      InitTestProvider();
    }
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    void InitTestProvider()
    {
      // Each delegate fixes its own version, which picks the executor DLL; the 0.5 provider also
      // serves 0.6 projects, as IsProjectSupported05 shows.
      mSpecProvider04.ExecuteTestsHandler = delegate(ExecuteTestData data)
      {
        Execute(data, 0, 4);
      };
      mSpecProvider05.ExecuteTestsHandler = delegate(ExecuteTestData data)
      {
        Execute(data, 0, 5);
      };
      mSpecProvider07.ExecuteTestsHandler = delegate(ExecuteTestData data)
      {
        Execute(data, 0, 7);
      };
    }
    /// <summary>
    /// Does nothing when no executor is obtained; GetExecutor reports the failure to the listener
    /// where it can.
    /// </summary>
    static void Execute(ExecuteTestData data, int major, int minor)
    {
      IUnitTestNativeExecutor executor = GetExecutor(data, major, minor);
      if (executor != null)
        executor.Execute(data);
    }
    static IUnitTestNativeExecutor GetExecutor(ExecuteTestData data, int major, int minor)
    {
      // With no framework path it returns null without telling the listener.
      if (data == null || string.IsNullOrEmpty(data.FrameworkPath))
        return null;
      IUnitTestExecuteListener listener = data.Listener;

      // load executor assembly
      string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      path = Path.Combine(path, "UnitTesting");
      string fileName = Path.Combine(path, STR_MSpecTestingExecutor);
      // For example, major 0 and minor 5 give <plugin dir>\UnitTesting\MSpecTestingExecutor05.dll.
      fileName = string.Format("{0}{1}{2}.dll", fileName, major, minor);
      if (!File.Exists(fileName))
      {
        if (listener != null)
          listener.ErrorOutput("Not found MSpecTesting executor");
        return null;
      }

      // Registers the folder with the resolver before loading the assembly;
      // Activator.CreateInstance then takes the loaded assembly's full name and the executor type
      // name, and returns a wrapped instance.
      UnitTestAssemblyResolver.AddPath(path);
      ObjectHandle handle = Activator.CreateInstance(UnitTestAssemblyResolver.Load(fileName).FullName, STR_ExecutorClassName);
      if (handle == null)
      {
        if (listener != null)
          listener.LogException(new Exception("Can't create CR_MSpecTesting.Executor"));
        return null;
      }
      // Unwraps the instance; a type that lacks the interface casts to null and is logged instead
      // of returned.
      IUnitTestNativeExecutor d = handle.Unwrap() as IUnitTestNativeExecutor;
      if (d == null)
      {
        if (listener != null)
          listener.LogException(new Exception("Executor doesn't implement interface IUnitTestNativeExecutor"));
        return null;
      }

      return d;
    }

    /// <summary>
    /// Returns true for an It field or a Behaves_like field; failed is true only for an It field
    /// that has no initializer.
    /// </summary>
    bool IsTestItem(IElement item, out bool failed)
    {
      failed = false;

      IFieldElement field = item as IFieldElement;
      if (field == null)
        return false;

      // Only public, internal or private fields are considered; protected fields are never
      // tests.
      return (field.Visibility == MemberVisibility.Public || field.Visibility == MemberVisibility.Internal ||
          field.Visibility == MemberVisibility.Private) &&
          (IsSpecification(field, out failed) || IsBehavesLike(field));
    }
    /// <summary>
    /// A Behaves_like field counts only when it has no initializer and its generic type resolves to
    /// Behaves_like`1.
    /// </summary>
    bool IsBehavesLike(IFieldElement field)
    {
      if (field == null)
        return false;
      if (field.Expression != null)
        return false;

      ITypeReferenceExpression type = field.Type;
      if (type == null || !type.IsGeneric)
        return false;

      ITypeElement itemType = type.GetDeclaration() as ITypeElement;
      return itemType != null && string.Compare(itemType.FullName, STR_MachineSpecificationsBehavesLike) == 0;
    }
    bool IsSpecification(IFieldElement field, out bool failed)
    {
      failed = false;

      if (field == null)
        return false;

      // An It field with no initializer is still a test but is marked failed, while an initializer
      // that is neither an anonymous method nor a lambda disqualifies the field.
      if (field.Expression == null)
        failed = true;
      else if (!(field.Expression is IAnonymousMethodExpression || field.Expression is ILambdaExpression))
        return false;

      ITypeReferenceExpression type = field.Type;
      if (type == null)
        return false;

      ITypeElement itemType = type.GetDeclaration() as ITypeElement;
      return itemType != null && string.Compare(itemType.FullName, STR_MachineSpecificationsIt) == 0;
    }

    /// <summary>
    /// Returns the directory of the first Machine.Specifications reference whose file exists and
    /// whose version is acceptable. For example, when 0.5 is wanted, a 0.6 reference is accepted
    /// because the major matches and the minor is higher, while 1.0 is accepted only with
    /// supportHigher. Any exception is logged and gives null.
    /// </summary>
    string GetReferenceFileDirectory(ProjectElement project, int major, int minor, bool supportHigher = false)
    {
      if (project == null)
        return null;
      try
      {
        foreach (object item in project.AssemblyReferences)
        {
          AssemblyReference assemblyReference = item as AssemblyReference;
          if (assemblyReference != null && string.Compare(assemblyReference.Name, STR_MachineSpecifications, true) == 0 &&
            File.Exists(assemblyReference.FilePath))
          {
            if (assemblyReference.MajorVersion == major && assemblyReference.MinorVersion == minor)
              return Path.GetDirectoryName(assemblyReference.FilePath);
            if ((supportHigher && assemblyReference.MajorVersion > major) ||
              (assemblyReference.MajorVersion == major && assemblyReference.MinorVersion > minor))
              return Path.GetDirectoryName(assemblyReference.FilePath);
          }
        }
        return null;
      }
      catch (Exception x)
      {
        LogBase<Log>.SendException(x);
        return null;
      }
    }

    void mSpecProvider_CheckTestMethod(object sender, AddTestMethodEventArgs ea)
    {
      bool failed;
      // The test flag and the failed flag come from one IsTestItem call; the Ignore attribute and
      // the category are looked up only for tests.
      ea.IsTestMethod = IsTestItem(ea.Method, out failed);
      ea.IsFailed = failed;
      if (ea.IsTestMethod)
      {
        IAttributeElement attribute = ea.GetAttribute(STR_MachineSpecifications, "Ignore", ea.Method, true);
        ea.IsIgnored = (attribute != null);
        string category = GetCategory(ea);
        if (!string.IsNullOrEmpty(category))
          ea.AddCategory(category);
      }
    }
    /// <summary>
    /// The category comes from the fixture's Subject attribute: first the first non-empty parameter
    /// value, otherwise the resolved name of the first typeof argument. For example,
    /// Subject(typeof(Account)) with no string values yields "Account".
    /// </summary>
    string GetCategory(AddTestMethodEventArgs ea)
    {
      ITypeElement t = ea.Fixture;
      if (t == null)
        return null;

      IAttributeElement e = ea.GetAttribute(STR_MachineSpecifications, "Subject", t, false);
      if (e == null || e.Arguments == null || e.Arguments.Count == 0)
        return null;

      string[] p = ea.GetParamValues(e);
      if (p != null && p.Length != 0)
      {
        for (int i = 0; i < p.Length; i++)
        {
          string s = p[i];
          if (!string.IsNullOrEmpty(s))
            return s;
        }
      }

      int n = e.Arguments.Count;
      SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
      for (int i = 0; i < n; i++)
      {
        ITypeOfExpression expr = e.Arguments[i] as ITypeOfExpression;
        if (expr != null)
        {
          IElement declaration = resolver.ResolveType(expr.TypeReference);
          if (declaration != null)
            return declaration.Name;
        }
      }

      return null;
    }
    bool mSpecProvider_CanExecute04(CanExecuteEventArgs args)
    {
      return CanExecuteCore(args, 0, 4);
    }
    bool mSpecProvider_CanExecute05(CanExecuteEventArgs args)
    {
      return CanExecuteCore(args, 0, 5);
    }
    bool mSpecProvider_CanExecute07(CanExecuteEventArgs args)
    {
      return CanExecuteCore(args, 0, 7, true);
    }
    /// <summary>
    /// If the framework assembly check fails, it searches the project's references and stores the
    /// result in args.FrameworkPath, which GetExecutor later requires to be non-empty.
    /// </summary>
    bool CanExecuteCore(CanExecuteEventArgs args, int major, int minor, bool supportHigher = false)
    {
      if (args.CheckFrameworkAssemblies(major, minor, supportHigher, STR_MachineSpecifications))
        return true;
      args.FrameworkPath = GetReferenceFileDirectory(args.Project, major, minor, supportHigher);
      return !string.IsNullOrEmpty(args.FrameworkPath);
    }

    /// <summary>
    /// Searches the active project first and then each project of the active solution in order; the
    /// first match wins.
    /// </summary>
    string FindFrameworkPath(int major, int minor, bool supportHigher = false)
    {
      ProjectElement project = CodeRush.Source.ActiveProject;
      string path = GetReferenceFileDirectory(project, major, minor, supportHigher);
      if (!string.IsNullOrEmpty(path))
        return path;

      SolutionElement solution = CodeRush.Source.ActiveSolution;
      if (solution == null)
        return null;

      foreach (ProjectElement item in solution.ProjectElements)
      {
        path = GetReferenceFileDirectory(item, major, minor, supportHigher);
        if (!string.IsNullOrEmpty(path))
          return path;
      }

      return null;
    }
    string mSpecProvider_FindFrameworkPath04()
    {
      return FindFrameworkPath(0, 4);
    }
    string mSpecProvider_FindFrameworkPath05()
    {
      return FindFrameworkPath(0, 5);
    }
    string mSpecProvider_FindFrameworkPath07()
    {
      return FindFrameworkPath(0, 7, true);
    }

    /// <summary>
    /// The three support checks split versions without overlap: this one takes exactly 0.4, the
    /// next takes 0.5 to 0.6, and the last takes 0.7 or any higher major. Version 0.3 matches none
    /// of them.
    /// </summary>
    void mSpecProvider_IsProjectSupported04(object sender, IsProjectSupportedEventArgs ea)
    {
      ea.Supported = false;
      AssemblyReference a = ea.GetAssemblyReference(STR_MachineSpecifications);
      ea.Supported = (a != null && a.MajorVersion == 0 && a.MinorVersion == 4);
    }
    void mSpecProvider_IsProjectSupported05(object sender, IsProjectSupportedEventArgs ea)
    {
      ea.Supported = false;
      AssemblyReference a = ea.GetAssemblyReference(STR_MachineSpecifications);
      ea.Supported = (a != null && a.MajorVersion == 0 && a.MinorVersion >= 5 && a.MinorVersion <= 6);
    }
    void mSpecProvider_IsProjectSupported07(object sender, IsProjectSupportedEventArgs ea)
    {
      ea.Supported = false;
      AssemblyReference a = ea.GetAssemblyReference(STR_MachineSpecifications);
      // For example, 1.2 passes because its major is above 0, and 0.7 passes through the minor
      // check.
      ea.Supported = (a != null && a.MajorVersion >= 0 && (a.MajorVersion > 0 || a.MinorVersion >= 7));
    }

    /// <summary>
    /// Uses the 0.4 provider's member types as the filter for every version. A type becomes a
    /// fixture when any member passes IsTestItem, including failed ones; if no member passes,
    /// TypeIsTestFixture is left unchanged.
    /// </summary>
    void mSpecProvider_IsTestFixture(object sender, IsTestFixtureEventArgs ea)
    {
      ElementTypeFilter filter = new ElementTypeFilter(mSpecProvider04.MemberTypes);
      ITypeElement type = ea.Type;
      // Types that carry a Behaviors attribute are never fixtures, even when they hold It fields.
      if (ea.GetAttribute(STR_MachineSpecifications, "Behaviors", type) != null)
      {
        ea.TypeIsTestFixture = false;
        return;
      }
      bool failed;
      foreach (IElement item in SourceModelUtils.GetElementEnumerator(type, filter))
      {
        if (IsTestItem(item, out failed))
        {
          ea.TypeIsTestFixture = true;
          return;
        }
      }
    }

    public MSpecExtension()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the component container only on explicit disposal, not from a finalizer.
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
