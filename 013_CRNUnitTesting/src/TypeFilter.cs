/*
 * Matches a fixture suite whose full name equals the requested type name, either directly or after
 * generic argument brackets are stripped. Anything that is not a suite with a fixture type falls
 * back to the base name filter.
 */
namespace CR_NUnitTesting
{
	using System;
	using NUnit.Core;
	using NUnit.Core.Filters;
	using DevExpress.CodeRush.Core.Testing;

	public class TypeFilter : SimpleNameFilter
	{
		string _FullName;

		public TypeFilter(TypeTestFilter filter)
		{
			_FullName = filter.TypeName;
		}

		public override bool Match(ITest test)
		{
			TestSuite suite = test as TestSuite;
			if (suite == null || suite.FixtureType == null)
				return base.Match(test);
			if (suite.TestName.FullName == _FullName)
				return true;
			return String.Compare(Executor.GetFixtureFullNameFromTestMethod(suite.FixtureType), _FullName) == 0;
		}
	}
}
