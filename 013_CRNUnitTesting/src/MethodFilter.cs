/*
 * Matches one test method by full name. Suites never match, except row-test suites. A
 * parenthesized argument list is cut from the name. For NUnit test methods, the method's declaring
 * type and name from reflection replace the test's own name.
 */
namespace CR_NUnitTesting
{
	using System;
	using System.Collections.Generic;
	using NUnit.Core;
	using NUnit.Core.Filters;
	using DevExpress.CodeRush.Core.Testing;
	using NUnit.Core.Extensions.RowTest;
	

	public class MethodFilter : NUnit.Core.TestFilter
	{
		string _FullName;

		public MethodFilter(MethodTestFilter filter)
		{
			_FullName = filter.FullName;
		}

		public override bool Match(ITest test)
		{
			if ((test is TestSuite) && !(test is RowTestSuite))
				return false;
			string fullName = test.TestName.FullName;
			int pos = fullName.IndexOf('(');
			if (pos > 0)
				fullName = fullName.Remove(pos);
			NUnitTestMethod testMethod = test as NUnitTestMethod;
			if (testMethod != null && testMethod.Method != null)
				fullName = testMethod.Method.DeclaringType.FullName + "." + testMethod.Method.Name;
			return String.Compare(_FullName, fullName) == 0;
		}
	}
}
