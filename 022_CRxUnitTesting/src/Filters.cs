/*
 * Adapts each of the runner's test filters to one IFilter and combines them, so a test is admitted
 * when any wrapped filter matches it. Each adapter checks a different property of an xUnit
 * TestMethod (namespace, type, method name or traits), using the name helpers in Helper.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using Xunit;

namespace CR_xUnitTesting
{
	public class AssemblyFilter : IFilter
	{
		#region IFilter Members

		/// <summary>
		/// Used for unrecognised filter kinds; admits every test.
		/// </summary>
		public bool Filter(TestMethod xunitTest)
		{
			return true;
		}
		#endregion
	}

	public class NamespaceFilter : IFilter
	{
		NamespaceTestFilter _Filter;
		
		public NamespaceFilter(NamespaceTestFilter filter)
		{
			_Filter = filter;
		}
		#region IFilter Members
		public bool Filter(TestMethod xunitTest)
		{
			// A missing filter or test is admitted rather than rejected.
			if(_Filter == null || xunitTest == null)
				return true;
			string nmspace = Helper.GetNamespaceName(xunitTest);
			if(nmspace == null)
				return false;
			// A filter on A.B also admits tests in A.B.C but not in A.BC; types without a
			// namespace never match.
			return nmspace == _Filter.NamespaceName || nmspace.StartsWith(_Filter.NamespaceName + ".");
		}
		#endregion
	}

	public class TypeFilter : IFilter
	{
		TypeTestFilter _Filter;
		
		public TypeFilter(TypeTestFilter filter)
		{
			_Filter = filter;
		}
		#region IFilter Members
		public bool Filter(TestMethod xunitTest)
		{
			if(_Filter == null)
				return true;
			// Exact comparison with the test class's type name, with no prefix matching as the
			// namespace filter has.
			return _Filter.TypeName == Helper.GetTypeName(xunitTest);
		}
		#endregion
	}


	public class TestsFilter : IFilter
	{
		TestsTestFilter _Filter;
		
		public TestsFilter(TestsTestFilter filter)
		{
			_Filter = filter;
		}
		#region IFilter Members
		public bool Filter(TestMethod xunitTest)
		{
			string method = xunitTest.MethodName;
			string type = xunitTest.TestClass.TypeName;
			// A test passes when some listed test has the same type full name and method name;
			// parameter types are not compared.
			foreach(NativeTestMethod test in _Filter.Tests)
			{
				if(string.Compare(test.TypeFullName, type) == 0 && 
					string.Compare(test.Name, method) == 0)
					return true;
			}
			return false;
		}
		#endregion
	}

	public class MethodFilter : IFilter
	{
		MethodTestFilter _Filter;
		
		public MethodFilter(MethodTestFilter filter)
		{
			_Filter = filter;
		}
		#region IFilter Members
		public bool Filter(TestMethod xunitTest)
		{
			// Helper builds Type.Method, e.g. A.B.Tests.Check, which must equal the filter's full
			// name exactly.
			string method = Helper.GetTestFullName(xunitTest);
			if(string.Compare(_Filter.FullName, method) == 0)
			{
				return true;
			}
			return false;
		}
		#endregion
	}

	public class CategoryFilter : IFilter
	{
		CategoryTestFilter _Filter;
		bool _Empty;
		
		public CategoryFilter(CategoryTestFilter filter)
		{
			_Filter = filter;
			List<string> categories = new List<string>(filter.Categories);
			// A lone empty category marks a request for uncategorised tests, meaning those with no
			// traits.
			_Empty = categories.Count == 1 && filter.Contains(string.Empty);
		}

		#region IFilter Members
		public bool Filter(TestMethod xunitTest)
		{
			bool ret = false;
			if(_Empty)
			{
				return xunitTest.Traits.Count == 0;
			}

			// Matches when any trait's name or value is a listed category; e.g. a trait
			// Category=Slow passes a filter holding Slow or Category.
			xunitTest.Traits.ForEach((key, value) => {
				if (_Filter.Contains(key) || _Filter.Contains(value))
				{
					ret = true;
				}
			});
			return ret;
		}
		#endregion
	}

	internal sealed class Filters : IFilter
	{
		IEnumerable<IFilter> _Filters;
		
		public Filters(IEnumerable<ITestFilter> filters)
		{
			_Filters = WrapFilters(filters);
		}
		#region IFilter Members
		public bool Filter(TestMethod method)
		{
			if(_Filters == null)
				return true;
			// Filters are OR-combined. An empty or null filter list yields no wrappers, so the
			// loop finds no match and the test is rejected.
			foreach(IFilter filter in _Filters)
			{
				if(filter.Filter(method))
					return true;
			}
			return false;
		}
		#endregion
		
		public static IEnumerable<IFilter> WrapFilters(IEnumerable<ITestFilter> testFilters)
		{
			List<IFilter> filters = new List<IFilter>();
			if(testFilters == null)
				return filters;
			foreach(ITestFilter testFilter in testFilters)
			{
				filters.Add(WrapFilter(testFilter));
			}
			return filters;
		}
		
		static IFilter WrapFilter(ITestFilter filter)
		{
			switch(filter.FilterType)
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
					// Any other filter kind falls back to AssemblyFilter, which admits every test.
					return new AssemblyFilter();
			}
		}
	}
}
