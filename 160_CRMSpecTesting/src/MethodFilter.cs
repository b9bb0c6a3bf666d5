/*
 * Matches a specification when the context's type full name, a dot and the specification's field
 * name together equal the filter's full name exactly. For example, Ns.When_x plus should_y matches
 * Ns.When_x.should_y. The prefix test only rejects early.
 */
using System;
using Machine.Specifications.Model;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	public class MethodFilter : IMemberFilter {
		MethodTestFilter _Filter;
		public MethodFilter(MethodTestFilter filter) {
			_Filter = filter;
		}
		public bool Match(Context context, Specification specification) {
			if(context == null || specification == null)
				return false;
			if(context.Type == null || String.IsNullOrEmpty(context.Type.FullName))
				return false;
			string testFullName = _Filter.FullName;
			if(!testFullName.StartsWith(context.Type.FullName))
				return false;
			return String.Compare(context.Type.FullName + "." + specification.FieldInfo.Name, testFullName) == 0;
		}
	}
}
