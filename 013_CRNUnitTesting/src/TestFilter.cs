/*
 * Selects a given list of tests for NUnit by name. Each test is added by its NativeKey, or by type
 * full name and method name when it has no key. A keyed leaf test also matches directly on its
 * exact full name before the base name check runs.
 */
namespace CR_NUnitTesting
{
	using System;
	using System.Collections.Generic;
	using NUnit.Core;
	using NUnit.Core.Filters;
	using DevExpress.CodeRush.Core.Testing;

	public class TestFilter : SimpleNameFilter
	{
		List<string> _NativeKeys;

		public TestFilter(TestsTestFilter filter)
		{
			foreach (NativeTestMethod test in filter.Tests)
			{
				if (string.IsNullOrEmpty(test.NativeKey))
				{
					this.Add(string.Format("{0}.{1}", test.TypeFullName, test.Name));
				}
				else
				{
					this.Add(test.NativeKey);
					if (_NativeKeys == null)
						_NativeKeys = new List<string>();
					_NativeKeys.Add(test.NativeKey);
				}
			}
		}

		public override bool Match(ITest test)
		{
			// Suites never take this shortcut and always go to the base name check.
			if (_NativeKeys != null && !test.IsSuite && _NativeKeys.Contains(test.TestName.FullName))
				return true;
			return base.Match(test);
		}
	}
}
