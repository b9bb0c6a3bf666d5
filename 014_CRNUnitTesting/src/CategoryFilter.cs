/*
 * Reads NUnit test properties for the host and filters tests by category. A test's categories
 * merge its own with every ancestor's. A missing skip reason comes from the nearest ancestor that
 * has one. CategoryFilter matches a test when any merged category is selected, or, for a test with
 * no categories, when the selection includes the empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;

using DevExpress.CodeRush.Core.Testing;

namespace CR_NUnitTesting
{
	public static class PropertyBugExt
	{
		public static string Description(this ITest test)
		{
			return test.Properties.Get("Description") as string;
		}

		/// <summary>
		/// Returns null, not an empty set, when neither the test nor any ancestor has a category;
		/// the HashSet drops duplicates, so a category set on both a method and its fixture appears
		/// once.
		/// </summary>
		public static IEnumerable<string> Categories(this ITest test)
		{
			if (test == null)
				return null;
			var coll = new HashSet<string>();
			var cats = test.Properties["Category"] as System.Collections.IList;
			if (cats != null)
				foreach (string category in cats.OfType<string>().ToList())
					coll.Add(category);
			if (test.Parent != null)
			{
				var parentCats = Categories(test.Parent);
				if (parentCats != null)
					foreach (var cat1 in parentCats)
						if (!coll.Contains(cat1))
							coll.Add(cat1);
			}

			if (coll.Count <= 0)
				return null;

			return coll;
		}

		public static string IgnoreReason(this ITest test)
		{
			if (test == null)
				return null;
			var res = test.Properties.Get("_SKIPREASON");
			string reason = res as string;
			if (reason == null && test.Parent != null)
				return IgnoreReason(test.Parent);
			return reason;
		}
	}

	public class CategoryFilter : NUnit.Framework.Internal.TestFilter
	{
		private bool _Empty;
		private CategoryTestFilter _Filter;
		public CategoryFilter(CategoryTestFilter filter)
		{
			_Filter = filter;
			_Empty = new List<string>(filter.Categories).Count == 1 && filter.Contains(string.Empty);
		}

		public override NUnit.Framework.Interfaces.TNode AddToXml(NUnit.Framework.Interfaces.TNode parentNode, bool recursive)
		{
			return parentNode.AddElement("CategoryFilter");
		}

		bool Contains(IEnumerable<string> categories)
		{
			int count = 0;
			if (categories != null)
				count = categories.Count();
			if (categories != null)
				foreach (string category in categories)
					if (_Filter.Contains(category))
						return true;

			// An uncategorized test matches only if the empty string is among the selected
			// categories.
			if (categories == null || count == 0)
				return _Filter.Contains(string.Empty);

			return false;
		}

		public override bool Match(ITest test)
		{
			var categories = test.Categories();

			return Contains(categories);
		}
		public bool Exclude
		{
			get { return false; }
		}
	}
}
