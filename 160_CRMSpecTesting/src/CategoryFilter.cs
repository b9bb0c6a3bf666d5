/*
 * Matches any non-null context whose category, taken from Helper.GetCategory, the filter's
 * Contains accepts. A filter whose only category is the empty string matches every non-null
 * context.
 */
using System;
using System.Collections.Generic;
using Machine.Specifications.Model;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	public class CategoryFilter : ITypeFilter {
		CategoryTestFilter _Filter;
		bool _Empty;
		public CategoryFilter(CategoryTestFilter filter) {
			_Filter = filter;
			List<string> categories = new List<string>(filter.Categories);
			_Empty = categories.Count == 1 && filter.Contains(string.Empty);
		}
		public bool Match(Context context) {
			if(context == null)
				return false;
			if(_Empty)
				return true;
			string category = Helper.GetCategory(context);
			return _Filter.Contains(category);
		}
	}
}
