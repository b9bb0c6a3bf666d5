/*
 * Adapts a CodeRush category filter to NUnit. A test matches when any of its categories is in the
 * filter, or when it has none and the filter allows the empty category. When the filter asks only
 * for the empty category, Match gathers categories from the test case and every enclosing fixture.
 * In that case a test counts as uncategorized only when neither it nor any fixture above it
 * declares a category.
 */
namespace CR_NUnitTesting
{
	using System;
	using System.Collections.Generic;
	using NUnit.Core;
	using NUnit.Core.Filters;
	using DevExpress.CodeRush.Core.Testing;
	using System.Collections;

	public class CategoryFilter : NUnit.Core.TestFilter
	{
		CategoryTestFilter _Filter;
		bool _Empty;

		public CategoryFilter(CategoryTestFilter filter)
		{
			_Filter = filter;
			// True only when the filter holds exactly one category and that category is the empty
			// string.
			_Empty = (new List<string>(filter.Categories).Count == 1 && filter.Contains(String.Empty));
		}

		public new bool Exclude
		{
			get { return false; }
		}

		IEnumerable<string> GetCategories(TestCase test)
		{
			if (test == null)
				yield break;
			if (test.Categories != null)
				foreach (string category in test.Categories)
					yield return category;
			TestFixture fixture = test.Parent as TestFixture;
			// The walk goes up only while the parent is a TestFixture and stops at the first
			// ancestor that is not one.
			while (fixture != null)
			{
				if (fixture.Categories != null)
					foreach (string category in fixture.Categories)
						yield return category;
				fixture = fixture.Parent as TestFixture;
			}
		}

		bool Contains(IEnumerable categories)
		{
			int len = 0;
			if (categories != null)
				foreach (object category in categories)
				{
					len++;
					if (_Filter.Contains(category as string))
						return true;
				}
			// A null or empty category list matches only if the filter contains the empty
			// category.
			return ((categories == null || len == 0) && _Filter.Contains(String.Empty));
		}

		public override bool Match(ITest test)
		{
			if (_Empty == false)
				return Contains(test.Categories);
			TestCase testCase = test as TestCase;
			if (testCase == null)
				return false;
			return Contains(GetCategories(testCase));
		}
	}
}
