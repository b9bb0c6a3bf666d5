/*
 * Turns a CodeRush test run request into a list of Gallio inclusion filter rules. GetRules visits
 * each filter in data.Filters in order, picks a helper by its FilterType and appends whatever
 * rules that helper yields, so the result keeps the order of the incoming filters. Filter types
 * with no case contribute nothing. Each helper is an iterator, but AddRange enumerates it at once,
 * so every rule exists before GetRules returns.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using Gallio.Model.Filters;

// This assembly implements the integration between the CodeRush testing view 
// and the open source MbUnit3 testing framework.
namespace CR_MbUnitTesting
{
  internal sealed class FilterRulesFactory
  {
    /// <summary>
    /// Returns an empty list when data.Filters is empty or holds only filter types without a case.
    /// </summary>
    public static ICollection<FilterRule<ITestDescriptor>> GetRules(ExecuteTestData data)
    {
      var filterRules = new List<FilterRule<ITestDescriptor>>();
      foreach (var cf in data.Filters)
      {
        // The as-casts give null when a filter's runtime type does not match its FilterType, and
        // the namespace, type, tests and method helpers then yield no rule.
        switch (cf.FilterType)
        {
          case TestFilterType.Assembly:
            filterRules.AddRange(GetAssemblyRules());
            break;
          case TestFilterType.Namespace:
            filterRules.AddRange(GetNamespaceRules(cf as NamespaceTestFilter));
            break;
          case TestFilterType.Type:
            filterRules.AddRange(GetTypeRules(cf as TypeTestFilter));
            break;
          case TestFilterType.Tests:
            filterRules.AddRange(GetTestsRules(cf as TestsTestFilter));
            break;
          case TestFilterType.Method:
            filterRules.AddRange(GetMethodRules(cf as MethodTestFilter));
            break;
          case TestFilterType.Category:
            filterRules.AddRange(GetCategoryRules(cf as CategoryTestFilter));
            break;
        }
      }
      return filterRules;
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetAssemblyRules()
    {
      // An assembly filter yields a single rule whose AnyFilter matches every test descriptor.
      yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, new AnyFilter<ITestDescriptor>());
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetTypeRules(TypeTestFilter filter)
    {
      if (filter == null || string.IsNullOrEmpty(filter.TypeName))
        yield break;
      string typeName = filter.TypeName;
      if (string.IsNullOrEmpty(typeName))
        yield break;
      // Apostrophes become backticks, the character CLR type names use before a generic arity, so
      // Foo'1 becomes Foo`1.
      typeName = typeName.Replace("'", "`");
      var type = new TypeFilter<ITestDescriptor>(new StringFilter(typeName), true);
      yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, type);
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetNamespaceRules(NamespaceTestFilter filter)
    {
      if (filter == null || string.IsNullOrEmpty(filter.NamespaceName))
        yield break;
      var fr = new NamespaceFilter<ITestDescriptor>(new StringFilter(filter.NamespaceName));
      yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, fr);
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetTestsRules(TestsTestFilter filter)
    {
      if (filter == null)
        yield break;
      // Each listed test gets its own inclusion rule, and an empty Tests collection yields none.
      foreach (NativeTestMethod test in filter.Tests)
        yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, new TestFilter(test));
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetMethodRules(MethodTestFilter filter)
    {
      if (filter == null)
        yield break;
      yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, new TestFilter(filter.FullName, null));
    }

    static IEnumerable<FilterRule<ITestDescriptor>> GetCategoryRules(CategoryTestFilter categoryTestFilter)
    {
      yield return new FilterRule<ITestDescriptor>(FilterRuleType.Inclusion, new CategoriesFilter(categoryTestFilter));
    }
  }
}
