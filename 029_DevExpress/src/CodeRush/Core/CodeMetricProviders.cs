/*
 * Defines the contract of a code metric provider, which maps a LanguageElement to an integer value
 * and carries the settings, comparer and warning value used to judge that value.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.CodeIssues;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public interface ICodeMetricProvider {
		int GetValue(LanguageElement element);
		bool IsValidMetric(LanguageElement element);
		string Description { get; }
		string DisplayName { get; }
		CalculateOption CalculateOption { get; set; }
		MetricGoal MetricGoal { get; set; }
		IComparer Comparer { get; }
		int WarningValue { get; }
		string Name { get; }
	}
}
