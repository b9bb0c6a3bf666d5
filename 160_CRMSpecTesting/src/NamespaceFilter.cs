using System;
using Machine.Specifications.Model;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	public class NamespaceFilter : ITypeFilter {
		NamespaceTestFilter _Filter;
		public NamespaceFilter(NamespaceTestFilter filter) {
			_Filter = filter;
		}
		public bool Match(Context context) {
			if(context == null || context.Type == null || String.IsNullOrEmpty(context.Type.FullName))
				return false;
			// Plain prefix test on the full type name, so "A.B" also matches types under "A.BC".
			return context.Type.FullName.StartsWith(_Filter.NamespaceName);
		}
	}
}
