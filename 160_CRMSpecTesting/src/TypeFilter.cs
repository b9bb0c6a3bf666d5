/*
 * Matches a context whose type full name equals the filter's type name exactly and
 * case-sensitively. Nested and derived types do not match.
 */
using System;
using Machine.Specifications.Model;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	public class TypeFilter : ITypeFilter {
		TypeTestFilter _Filter;
		public TypeFilter(TypeTestFilter filter) {
			_Filter = filter;
		}
		public bool Match(Context context) {
			if(context.Type == null || String.IsNullOrEmpty(context.Type.FullName))
				return false;
			return String.Compare(context.Type.FullName, _Filter.TypeName) == 0;
		}
	}
}
