/*
 * Event data naming a criterion and its parameters; the value and progress are not stored but
 * computed on each call by passing that name and those parameters to CodeRush.Criteria.
 */
using System;
using DevExpress.ZenmeRix.Achievements;

namespace DevExpress.CodeRush.Core {
	public class CriteriaUpdatedEventArgs : EventArgs {
		public CriteriaUpdatedEventArgs(string criteriaName, string[] parameters) {
			CriteriaName = criteriaName;
			Parameters = parameters;
		}
		CriteriaProvider Provider { get { return CodeRush.Criteria.FindProvider(CriteriaName); } }
		/// <summary>
		/// maxValue is passed through unchanged, and the criteria service does the whole
		/// calculation.
		/// </summary>
		public double GetCriteriaProgress(object maxValue) {
			return CodeRush.Criteria.CalculateCriteriaProgress(CriteriaName, Parameters, maxValue);
		}
		public object GetCriteriaValue() {
			return CodeRush.Criteria.GetCriteriaValue(CriteriaName, Parameters);
		}
		string ProviderName { get; set; }
		public string CriteriaName { get; private set; }
		public string[] Parameters { get; private set; }
	}
}
