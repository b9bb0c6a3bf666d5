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
			// Prefix test on the full type name up to a dot, so "A.B" matches types under "A.B"
			// and "A.B.C" but not under "A.BC".
			return context.Type.FullName.StartsWith(_Filter.NamespaceName + ".");
		}
	}
}
