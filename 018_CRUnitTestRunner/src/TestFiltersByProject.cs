/*
 * Keeps test filters grouped by project name and picks out the tests that any filter for their
 * project matches. The Add overloads put filters into a project's list, skipping any that
 * FiltersEqual finds already present. Add(TestMethod) gathers single tests into one Tests filter
 * per project. FilterTests then runs each test against its own project's list through
 * IsFilterApply. Both comparison methods log any exception and return false, so a filter whose
 * type does not match its FilterType is treated as unequal or not matching.
 */
using System;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Diagnostics.ToolWindows;

namespace CR_UnitTestRunner
{
    public class TestFiltersByProject
    {
        private Dictionary<string, List<ITestFilter>> _Filters = new Dictionary<string, List<ITestFilter>>();
        
        /// <summary>
        /// Two Assembly filters always count as equal, while Tests filters never do, so every Tests
        /// filter passed to Add is appended.
        /// </summary>
        private bool FiltersEqual(ITestFilter first, ITestFilter second)
        {
            if (first == null || second == null)
                return false;
            if (first.FilterType != second.FilterType)
                return false;
            try
            {
                switch (first.FilterType)
                {
                    case TestFilterType.Assembly:
                        return true;
                    case TestFilterType.Namespace:
                        return ((NamespaceTestFilter)first).NamespaceName == ((NamespaceTestFilter)second).NamespaceName;
                    case TestFilterType.Type:
                        return ((TypeTestFilter)first).TypeName == ((TypeTestFilter)second).TypeName;
                    case TestFilterType.Tests:
                        return false;
                    case TestFilterType.Method:
                        return ((MethodTestFilter)first).FullName == ((MethodTestFilter)second).FullName;
                    case TestFilterType.Category:
                        IEnumerable<string> firstCategories = ((CategoryTestFilter)first).Categories;
                        IEnumerable<string> secondCategories = ((CategoryTestFilter)second).Categories;
                        return CategoriesAreEqual(firstCategories, secondCategories);
                }
            }
            catch (Exception ex)
            {
                Log.SendExceptionSync(ex);
            }
            return false;
        }
        /// <summary>
        /// Order is ignored: {"A", "B"} equals {"B", "A"} because the counts match and each item of
        /// the first list is found in the second.
        /// </summary>
        private bool CategoriesAreEqual(IEnumerable<string> firstCategories, IEnumerable<string> secondCategories)
        {
            if (firstCategories == null || secondCategories == null)
                return false;
            List<string> list1 = new List<string>(firstCategories);
            List<string> list2 = new List<string>(secondCategories);
            if (list1.Count != list2.Count)
                return false;
            foreach(string item in list1)
                if (!list2.Contains(item))
                    return false;
            return true;
        }
        
        /// <summary>
        /// Returns a new array of the keys, so changing it leaves the dictionary as it is.
        /// </summary>
        public string[] Projects
        {
            get
            {
                string[] result = new string[_Filters.Keys.Count];
                _Filters.Keys.CopyTo(result, 0);
                return result;
            }
        }
        /// <summary>
        /// Returns the project's stored list itself, or null for an unknown project rather than an
        /// empty sequence.
        /// </summary>
        public IEnumerable<ITestFilter> this[string project]
        {
            get
            {
                if (_Filters.ContainsKey(project))
                    return _Filters[project];
                return null;
            }
        }
        public bool IsEmpty
        {
            get { return _Filters.Count == 0; }
        }

        private bool IsFilterApply(ITestFilter filter, TestMethod test)
        {
            if (filter == null || test == null)
                return false;
            try
            {
                switch (filter.FilterType)
                {
                    case TestFilterType.Assembly:
                        return true;
                    case TestFilterType.Namespace:
                        string namespaceName = ((NamespaceTestFilter)filter).NamespaceName;
                        // With "Foo", the appended dot makes "Foo" and "Foo.Bar" match, while
                        // "FooBar" does not.
                        string namespaceNameEx = namespaceName + ".";
                        return (test.NamespaceFullName.Length >= namespaceName.Length) &&
                            ((test.NamespaceFullName == namespaceName) ||
                            (test.NamespaceFullName.StartsWith(namespaceNameEx)));
                    case TestFilterType.Type:
                        return ((TypeTestFilter)filter).TypeName == test.FixtureFullName;
                    case TestFilterType.Tests:
                        // A test matches if it equals any stored native test, compared within the
                        // test's own project.
                        foreach(NativeTestMethod nativeTest in ((TestsTestFilter)filter).Tests)
                            if (test.EqualsTo(nativeTest, test.ProjectName))
                                return true;
                        return false;
                    case TestFilterType.Method:
                        return ((MethodTestFilter)filter).FullName == test.FullName;
                    case TestFilterType.Category:
                        return ((CategoryTestFilter)filter).ContainsAny(test.Categories);
                }
            }
            catch (Exception ex)
            {
                Log.SendExceptionSync(ex);
            }
            return false;
        }

        /// <summary>
        /// A null or empty project name, or a null sequence, is ignored. An empty sequence still
        /// registers the project with an empty list.
        /// </summary>
        public void Add(string project, IEnumerable<ITestFilter> filters)
        {
            if (String.IsNullOrEmpty(project) || filters == null)
                return;
            List<ITestFilter> filtersList = null;
            if (_Filters.ContainsKey(project))
                filtersList = _Filters[project];
            else
            {
                filtersList = new List<ITestFilter>();
                _Filters.Add(project, filtersList);
            }
            // Each new filter is checked against filters stored earlier and against those added
            // earlier in this same call, because accepted ones go straight into filtersList.
            foreach(ITestFilter newFilter in filters)
            {
                bool found = false;
                foreach(ITestFilter existFilter in filtersList)
                    if (FiltersEqual(newFilter, existFilter))
                    {
                        found = true;
                        break;
                    }
                if (!found)
                    filtersList.Add(newFilter);
            }
        }
        public void Add(string project, ITestFilter filter)
        {
            if (String.IsNullOrEmpty(project) || filter == null)
                return;
            Add(project, new List<ITestFilter>() { filter });
        }
        /// <summary>
        /// Reuses the first Tests filter already stored for the project. If there is none, it
        /// creates one and registers it through the single-filter Add, which always appends it
        /// because Tests filters never compare equal.
        /// </summary>
        public void Add(TestMethod test)
        {
            if (test == null)
                return;
            IEnumerable<ITestFilter> projectFilters = this[test.ProjectName];
            TestsTestFilter filter = null;
            if (projectFilters != null)
                foreach (ITestFilter projectFilter in projectFilters)
                    if (projectFilter.FilterType == TestFilterType.Tests)
                    {
                        filter = (TestsTestFilter)projectFilter;
                        break;
                    }
            if (filter == null)
            {
                filter = new TestsTestFilter();
                Add(test.ProjectName, filter);
            }
            // The test is added to the filter instance that was found or just stored, after that
            // instance has been registered.
            filter.AddTest(test);
        }

        /// <summary>
        /// Runs lazily, so the filter lists are read during enumeration. A null collection yields
        /// nothing, and tests whose project has no entry are skipped.
        /// </summary>
        public IEnumerable<TestMethod> FilterTests(TestMethodCollection tests)
        {
            if (tests != null)
                foreach (TestMethod test in tests)
                {
                    IEnumerable<ITestFilter> projectFilters = this[test.ProjectName];
                    if (projectFilters != null)
                        foreach (ITestFilter filter in projectFilters)
                            if (IsFilterApply(filter, test))
                                yield return test;
                }
        }
    }
}
