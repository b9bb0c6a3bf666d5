/*
 * Turns the platform's test filters into CodeRush IFilter objects and decides whether a discovered
 * TestCase is selected for the run. Filters wraps each incoming ITestFilter by its FilterType and
 * accepts a test when at least one wrapped filter accepts it. RunIgnoredTests is likewise true
 * when any wrapped filter allows it, which lets the caller force-enable disabled tests instead of
 * reporting them as ignored. The concrete filters read type, name, namespace, key and category
 * data through Helper.
 */
using DevExpress.CodeRush.Core.Testing;
using Microsoft.VisualStudio.TestPlatform.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace CR_VSTesting
{
  //VSTest filter to CodeRush filter
  internal sealed class Filters : IFilter //CodeRush one
  {
    private IEnumerable<IFilter> _Filters;

    public Filters(IEnumerable<ITestFilter> filters)
    {
      _Filters = WrapFilters(filters);
    }

    /// <summary>
    /// The wrapped filters are combined with OR, so the loop stops at the first filter that accepts
    /// the test.
    /// </summary>
    public bool Filter(TestCase msTest)
    {
      if (_Filters == null)
        return true;

      foreach (var filter in _Filters)
      {
        if (filter.Filter(msTest))
          return true;
      }
      return false;
    }

    public bool RunIgnoredTests
    {
      get
      {
        foreach (var filter in _Filters)
        {
          if (filter.RunIgnoredTests)
            return true;
        }
        return false;
      }
    }

    public static IEnumerable<IFilter> WrapFilters(IEnumerable<ITestFilter> testFilters)
    {
      List<IFilter> result = new List<IFilter>();
      if (testFilters == null)
        return result;

      foreach (var filter in testFilters)
      {
        result.Add(WrapFilter(filter));
      }
      return result;
    }

    /// <summary>
    /// The cast follows FilterType, so a filter whose runtime type does not match its declared
    /// FilterType throws InvalidCastException. Any FilterType not listed becomes an AssemblyFilter,
    /// which accepts every test.
    /// </summary>
    private static IFilter WrapFilter(ITestFilter filter)
    {
      switch (filter.FilterType)
      {
        case TestFilterType.Namespace:
          return new NamespaceFilter((NamespaceTestFilter)filter);
        case TestFilterType.Tests:
          return new TestsFilter((TestsTestFilter)filter);
        case TestFilterType.Type:
          return new TypeFilter((TypeTestFilter)filter);
        case TestFilterType.Method:
          return new MethodFilter((MethodTestFilter)filter);
        case TestFilterType.Category:
          return new CategoryFilter((CategoryTestFilter)filter);
        default:
          return new AssemblyFilter();
      }
    }
  }

  /// <summary>
  /// Accepts every test and never asks for ignored tests to run.
  /// </summary>
  public class AssemblyFilter : IFilter
  {
    public bool Filter(TestCase test)
    {
      return true;
    }

    public bool RunIgnoredTests
    {
      get { return false; }
    }
  }
 

  public class NamespaceFilter : IFilter
  {
    private NamespaceTestFilter _Filter;

    public NamespaceFilter(NamespaceTestFilter filter)
    {
      _Filter = filter;
    }

    /// <summary>
    /// A test with no namespace passes. The namespace and those nested in it match, so "Foo"
    /// matches "Foo.Bar" but not "FooBar".
    /// </summary>
    public bool Filter(TestCase msTest)
    {
      // A missing filter or test passes here, while TestsFilter, MethodFilter and CategoryFilter
      // reject in the same case.
      if (_Filter == null || msTest == null)
        return true;

      string nameSpace = Helper.GetNameSpaceFullName(msTest);
      if (string.IsNullOrEmpty(nameSpace))
        return true;

      return nameSpace == _Filter.NamespaceName || nameSpace.StartsWith(_Filter.NamespaceName + ".");
    }

    public bool RunIgnoredTests
    {
      get { return false; }
    }
  }

  public class TypeFilter : IFilter
  {
    private TypeTestFilter _Filter;

    public TypeFilter(TypeTestFilter filter)
    {
      _Filter = filter;
    }

    public bool Filter(TestCase msTest)
    {
      if (_Filter == null || msTest == null)
        return true;

      // The comparison is an exact match on the full type name, so nested namespaces or partial
      // names do not match.
      return _Filter.TypeName == Helper.GetTypeFullName(msTest);
    }

    public bool RunIgnoredTests
    {
      get { return false; }
    }
  }

  public class TestsFilter : IFilter
  {
    private TestsTestFilter _Filter;
    private int _Count = 0;

    public TestsFilter(TestsTestFilter filter)
    {
      _Filter = filter;
    }

    /// <summary>
    /// A test matches an entry when both type full name and test name are equal. The key check then
    /// passes if either key is empty, or if both keys are equal. For example, an entry with an
    /// empty NativeKey matches "A.B.Test" on names alone, while two non-empty keys that differ
    /// reject it.
    /// </summary>
    public bool Filter(TestCase msTest)
    {
      if (_Filter == null || msTest == null)
        return false;

      string msTestTypeName = Helper.GetTypeFullName(msTest);
      string msTestKey = Helper.GetNativeKey(msTest);
      string msTestName = Helper.GetTestName(msTest);
      bool hasTestKey = !string.IsNullOrEmpty(msTestKey);
      foreach (var dxTest in _Filter.Tests)
      {
        if (string.Compare(dxTest.TypeFullName, msTestTypeName) == 0 &&
          string.Compare(dxTest.Name, msTestName) == 0)
        {
          if (!(!string.IsNullOrEmpty(dxTest.NativeKey) && hasTestKey) ||
            string.Compare(dxTest.NativeKey, msTestKey) == 0)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True only when the filter names exactly one test, so ignored tests run only when a single
    /// test is chosen directly. A null filter also returns true.
    /// </summary>
    public bool RunIgnoredTests
    {
      get
      {
        if (_Filter == null)
          return true;
        // The count is taken once and cached. With an empty test list it stays 0, so the list is
        // counted again on each read and the result stays false.
        if (_Count == 0)
        {
          //NOTE: Ignored test are specified only when user runs them directly
          foreach (var test in _Filter.Tests)
          {
            _Count++;
          }
        }
        return _Count == 1;
      }
    }
  }

  public class MethodFilter : IFilter
  {
    private MethodTestFilter _Filter;

    public MethodFilter(MethodTestFilter filter)
    {
      _Filter = filter;
    }

    public bool Filter(TestCase msTest)
    {
      if (msTest == null || _Filter == null)
        return false;

      // The filter name must equal the test's FullyQualifiedName exactly, with case counted.
      string testName = msTest.FullyQualifiedName;
      return string.Compare(_Filter.FullName, testName) == 0;
    }

    public bool RunIgnoredTests
    {
      get
      {
        //NOTE: Ignored test are specified only when user runs them directly
        return true;
      }
    }
  }

  public class CategoryFilter : IFilter
  {
    private CategoryTestFilter _Filter;

    public CategoryFilter(CategoryTestFilter filter)
    {
      _Filter = filter;
    }

    public bool Filter(TestCase msTest)
    {
      if (msTest == null || _Filter == null)
        return false;

      var testCategories = Helper.GetTestCategories(msTest);

      // A test with no categories is selected only when the filter includes the empty string.
      // Otherwise any shared category selects the test.
      if (!testCategories.Any() && _Filter.Contains(string.Empty))
        return true;

      if (_Filter.ContainsAny(testCategories))
        return true;

      return false;
    }

    public bool RunIgnoredTests
    {
      get
      {
        //NOTE: Ignored test are specified only when user runs them directly
        return true;
      }
    }
  }

}
