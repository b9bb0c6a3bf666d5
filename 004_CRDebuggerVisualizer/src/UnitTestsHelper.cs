/*
 * Finds unit-test projects and providers through the CodeRush unit-test service, picks the
 * likeliest test type or provider by counting references, and plans where generated tests go.
 * FindTestProjects for a project narrows the solution's test projects to that project itself or to
 * projects that hold a project reference to it. FindFixtures picks a test builder from the
 * provider name. It then returns one new fixture, one fixture per test, or the existing test type
 * anchored at its first and last test methods.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
  internal class UnitTestsHelper
  {
    public static IEnumerable<ProjectElement> FindTestProjects(SolutionElement solution)
    {
      if (solution == null)
        return Enumerable.Empty<ProjectElement>();

      List<ProjectElement> result = new List<ProjectElement>();

      foreach (ProjectElement project in solution.AllProjects)
      {
        // A project counts as a test project when the service returns at least one provider for
        // it.
        IEnumerable<UnitTestProvider> providers = CodeRush.UnitTests.GetProvidersForProject(project);
        if (providers != null && providers.Any())
          result.Add(project);
      }
      return result;
    }

    public static IEnumerable<ProjectElement> FindTestProjects(ProjectElement project)
    {
      if (project == null)
        return Enumerable.Empty<ProjectElement>();

      SolutionElement solution = CodeRush.Source.ActiveSolution;
      if (solution == null)
        return Enumerable.Empty<ProjectElement>();

      IEnumerable<ProjectElement> allTestProjects = FindTestProjects(solution);
      if (allTestProjects == null || !allTestProjects.Any())
        return Enumerable.Empty<ProjectElement>();

      List<ProjectElement> result = new List<ProjectElement>();
      foreach (ProjectElement testProject in allTestProjects)
      {
        // A test project matches if it is the given project or has a project reference to it,
        // compared by full name.
        if (testProject == project || References(testProject, project))
          result.Add(testProject);
      }
      return result;
    }

    public static IEnumerable<UnitTestProvider> GetProviders(ProjectElement project)
    {
      // With no project, this falls back to every installed provider that reports an assembly
      // location.
      if (project == null)
        return GetInstalledProviders();

      return CodeRush.UnitTests.GetProvidersForProject(project) ?? Enumerable.Empty<UnitTestProvider>();
    }

    private static List<UnitTestProvider> GetInstalledProviders()
    {
      List<UnitTestProvider> result = new List<UnitTestProvider>();
      foreach (UnitTestProvider provider in CodeRush.UnitTests.Providers)
      {
        if (!string.IsNullOrEmpty(provider.AssemlyLocation))
          result.Add(provider);
      }
      return result;
    }

    public static UnitTestProvider GetSolutionBestProvider()
    {
      SolutionElement solution = CodeRush.Source.ActiveSolution;
      if (solution == null)
        return null;

      Dictionary<UnitTestProvider, int> dict = new Dictionary<UnitTestProvider,int>();
      
      foreach (ProjectElement project in solution.AllProjects)
      {
        // Each provider is counted once per project that uses it; with three projects using NUnit
        // and one using xUnit, NUnit scores 3 and wins.
        foreach (UnitTestProvider provider in GetProviders(project))
        {
          if(dict.ContainsKey(provider))
            dict[provider]++;
          else
            dict.Add(provider, 1);
        }
      }

      if (dict.Count == 0)
        return null;

      int maxReferenced = dict.Max(kvp => kvp.Value);
      // Ties go to the first matching entry in the dictionary's enumeration order.
      return dict.First(kvp => kvp.Value == maxReferenced).Key;
    }

    public static IEnumerable<TestType> FindTestTypes(ProjectElement project, UnitTestProvider provider, string testedTypeFullName)
    {
      List<TestType> result = new List<TestType>();
      SourceTreeResolver resolver = new SourceTreeResolver();

      foreach (TypeDeclaration type in project.AllTypes)
      {
        if (provider.TypeIsTestFixture(type, resolver))
        {
          int fields = 0;
          // Counts the fields and local declarations whose type is the tested type; a fixture is
          // kept even when both counts are zero.
          foreach (IFieldElement field in new ElementEnumerable(type, ElementFilters.Field, true))
            if (field.Type.Is(testedTypeFullName))
              fields++;

          int locals = 0;
          foreach (ILocalDeclaration local in new ElementEnumerable(type, ElementFilters.Local, true))
            if (local.Is(testedTypeFullName))
              locals++;

          result.Add(new TestType(type) { FieldReferences = fields, LocalReferences = locals });
        }
      }
      return result;
    }

    public static TestType FindProjectBestTestType(IEnumerable<TestType> possibleTestTypes)
    {
      if (!possibleTestTypes.Any())
        return null;

      int maxFieldReferences = possibleTestTypes.Max(t => t.FieldReferences);
      // Field references outrank locals, so fixtures with 2 fields and 0 locals and with 0 fields
      // and 5 locals give the first. Only when no fixture has a field reference does the local
      // count decide, and if every count is zero the first fixture is returned.
      if (maxFieldReferences > 0)
        return possibleTestTypes.FirstOrDefault(t => t.FieldReferences == maxFieldReferences);

      int maxLocalReferences = possibleTestTypes.Max(t => t.LocalReferences);
      return possibleTestTypes.FirstOrDefault(t => t.LocalReferences == maxLocalReferences);
    }
  
    private static bool References(ProjectElement testProject, ProjectElement project)
    {
      if (testProject.AssemblyReferences == null) 
        return false;

      foreach (AssemblyReference assemblyReference in testProject.AssemblyReferences)
      {
        if (assemblyReference.IsProjectReference && assemblyReference.SourceProjectFullName == project.FullName)
          return true;
      }
      return false;
    }

    public static IEnumerable<TestFixture> FindFixtures(TestDestination destination, IEnumerable<TestToGenerate> newTests)
    {
      if (newTests == null || !newTests.Any())
        return Enumerable.Empty<TestFixture>();

      // Without a builder for the provider name nothing is generated.
      ITestBuilder testBuilder = UnitTestsHelper.GetTestBuilder(destination.Provider);
      if (testBuilder == null)
        return Enumerable.Empty<TestFixture>();

      // A destination type that does not exist yet gets one fixture with all tests and no anchor
      // members.
      if (!destination.Exists())
        return new[] { new TestFixture(destination, newTests, null, null) };

      // Builders that allow only one test per fixture get a separate fixture for each new test.
      if (!testBuilder.SupportsMultipleTestsPerFixture)
      {
        List<TestFixture> fixtures = new List<TestFixture>();
        foreach (TestToGenerate newTest in newTests)
          fixtures.Add(new TestFixture(destination, new[] { newTest }, null, null));
        return fixtures;
      }

      IEnumerable<TestFixture> existingFixtures = FindExistingFixtures(destination, newTests);

      if (existingFixtures == null || !existingFixtures.Any())
        existingFixtures = new[] { new TestFixture(destination, newTests, null, null) };

      return existingFixtures;
    }

    private static IEnumerable<TestFixture> FindExistingFixtures(TestDestination destination, IEnumerable<TestToGenerate> newTests)
    {
      TypeDeclaration exists = destination.TestType.Existing;

      if (exists == null)
        return null;

      Member firstTest = null;
      Member lastTest = null;

      foreach (Member member in exists.AllMembers)
      {
        // Keeps the test method whose name starts earliest and the one whose name ends latest;
        // both stay null when the type has no test methods.
        if (destination.Provider.QualifiesAsTestMethod(member))
        {
          if (firstTest == null || firstTest.NameRange.StartsAfter(member.NameRange))
            firstTest = member;

          if (lastTest == null || lastTest.NameRange.EndsBefore(member.NameRange))
            lastTest = member;
        }
      }

      return new[] { new TestFixture(destination, newTests, firstTest, lastTest) };
    }

    public static ITestBuilder GetTestBuilder(UnitTestProvider provider)
    {
      string providerName = provider.ProviderName;

      // Provider names are matched by prefix in this order, and an unrecognised name yields null.
      if (providerName.StartsWith("VS Test"))
        return new VsTestTestBuilder();

      if (providerName.StartsWith("NUnit"))
        return new NUnitTestBuilder();

      if (providerName.StartsWith("MbUnit"))
        return new MBUnitTestBuilder();

      if (providerName.StartsWith("xUnit"))
        return new XUnitTestBuilder();

      if (providerName.StartsWith("MSpec"))
        return new MSpecTestBuilder();

      if (providerName.StartsWith("SlUnitTesting"))
        return new SilverlightTestBuilder();

      return null;
    }

    public static string GetUniqueTestTypeName(ProjectElement testProject, string proposedTestTypeName)
    {
      // Both name helpers pass collision checks to NameCollision within the given scope.
      return NameCollision.GetUniqueNameInsideScope(testProject, proposedTestTypeName);
    }

    public static string GetUniqueTestMethodName(TypeDeclaration testType, string proposedTestMethodName)
    {
      return NameCollision.GetUniqueNameInsideScope(testType, proposedTestMethodName);
    }
  }
}
