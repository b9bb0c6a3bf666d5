/*
 * Matches a specification when any test in the filter's list has the same type full name and the
 * same test name from Helper.GetTestName. Behaviour specifications therefore match by their
 * Behaves_like field name.
 */
using System;
using Machine.Specifications.Model;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	public class TestsFilter : IMemberFilter {
		TestsTestFilter _Filter;
		public TestsFilter(TestsTestFilter filter) {
			_Filter = filter;
		}
		public bool Match(Context context, Specification specification) {
			if(context == null || specification == null)
				return false;
			string testName = Helper.GetTestName(context, specification);
			string typeName = context.Type.FullName;
			if(String.IsNullOrEmpty(testName))
				return false;
			foreach(NativeTestMethod test in _Filter.Tests) {
				if(String.Compare(test.TypeFullName, typeName) == 0 && String.Compare(test.Name, testName) == 0)
					return true;
			}
			return false;
		}
	}
}
