/*
 * Provides six IFilter variants, each wrapping one kind of filter description; Filter decides
 * whether a test element is selected and RunIgnoredTests says whether tests marked as ignored
 * still run. The namespace and type filters let a test pass when they have nothing to check
 * against, while the tests, method and category filters reject in that case. The method and
 * category filters run ignored tests in every case, the tests filter only when it names exactly
 * one test, and the others never.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.Common;

using DevExpress.CodeRush.Core.Testing;

namespace CR_VSTesting
{
    /// <summary>
    /// Selects every test in the assembly.
    /// </summary>
    public class AssemblyFilter : IFilter
    {
        public bool Filter(ITestElement test)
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

        public bool Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
            {
                return true;
            }

            string nameSpaceFullName = Helper.GetNameSpaceFullName(msTest as TestElement);
            if (string.IsNullOrEmpty(nameSpaceFullName))
            {
                return true;
            }

            // This matches the namespace itself and its nested namespaces, so "A.B" matches "A.B.C"
            // but not "A.BC". A test with no namespace always passes.
            return nameSpaceFullName == _Filter.NamespaceName || nameSpaceFullName.StartsWith(_Filter.NamespaceName + ".");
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

        public bool Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
            {
                return true;
            }
            
            // Requires an exact, case-sensitive match of the full type name.
            return _Filter.TypeName == Helper.GetTypeFullName(msTest as TestElement);
        }

        public bool RunIgnoredTests
        {
            get { return false; }
        }
    }

    public class TestsFilter : IFilter
    {
        private TestsTestFilter _Filter;
        private int _Count;

        public TestsFilter(TestsTestFilter filter)
        {
            _Filter = filter;
        }

        /// <summary>
        /// Selects a test whose type and method name match an entry in the list, with an extra key
        /// check for data-driven tests.
        /// </summary>
        public bool Filter(ITestElement msTest)
        {
            if (_Filter == null || msTest == null)
            {
                return false;
            }

            string typeFullName = Helper.GetTypeFullName(msTest as TestElement);
            string nativeKey = Helper.GetNativeKey(msTest as TestElement);
            bool isDataDrivenTest = !string.IsNullOrEmpty(nativeKey);

            foreach (NativeTestMethod ntm in _Filter.Tests)
            {
                if ((string.Compare(ntm.TypeFullName, typeFullName) == 0)
                    && (string.Compare(ntm.Name, msTest.Name) == 0))
                {
                    // When either the entry has no native key or the test is not data-driven, a
                    // name match is enough; only when both carry a key must the keys match as
                    // well.
                    if (!(!string.IsNullOrEmpty(ntm.NativeKey) && isDataDrivenTest))
                    {
                        return true;
                    }

                    if (string.Compare(ntm.NativeKey, nativeKey) == 0)
                    {
                        return true;
                    } 
                }
            }

            return false;
        }

        public bool RunIgnoredTests
        {
            get
            {       
                if (_Filter == null)
                {
                    return true;
                }
                
                // The count is computed once and cached; a list with no entries is recounted on
                // each read and gives false.
                if (_Count == 0)
                {
                    foreach (NativeTestMethod ntm in _Filter.Tests)
                    {
                        _Count++;
                    }
                }

                return (_Count == 1);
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

        public bool Filter(ITestElement msTest)
        {
            if (msTest == null || _Filter == null)
            {
                return false;
            }

            string testFullName = Helper.GetTestFullName(msTest as TestElement);
            string nativeKey = Helper.GetNativeKey(msTest as TestElement);

            // Requires the full test name to match exactly, case included.
            return string.Compare(_Filter.FullName, testFullName) == 0;
        }

        public bool RunIgnoredTests
        {
            get { return true; }
        }
    }

    public class CategoryFilter : IFilter
    {
        private CategoryTestFilter _Filter;
        
        public CategoryFilter(CategoryTestFilter filter)
        {
            _Filter = filter;
        }

        public bool Filter(ITestElement msTest)
        {
            if (msTest == null || _Filter == null)
            {
                return false;
            }

            // An empty string in the filter selects tests that have no categories at all.
            if ((msTest.TestCategories.Count == 0) && _Filter.Contains(string.Empty))
            {
                return true;
            }

            // A test passes if any one of its categories is in the filter.
            foreach (TestCategoryItem category in msTest.TestCategories)
            {
                if (_Filter.Contains(category.TestCategory))
                {
                    return true;
                }
            }

            return false;
        }

        public bool RunIgnoredTests
        {
            get { return true; }
        }
    }
}
