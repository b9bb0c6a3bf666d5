/*
 * Filter kinds from assembly down to category; a filter reports its kind.
 */
using System;

namespace DevExpress.CodeRush.Core.Testing {
	public enum TestFilterType {
		Assembly,
		Namespace,
		Type,
		Tests,
		Method,
		Category
	};

	public interface ITestFilter {
		TestFilterType FilterType { get; }
	}
}
