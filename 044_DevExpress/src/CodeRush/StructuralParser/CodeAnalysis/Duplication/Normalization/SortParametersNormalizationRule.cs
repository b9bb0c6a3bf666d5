/*
 * Reorders a member's parameters to follow the cache's usage order. ProcessLocals sorts the cache
 * by usage over the whole member, or within the range when one is given, and extracts its
 * parameters with GetParametersAsVariablesList. SortParameters then removes every existing
 * parameter and re-adds that list in order. A null cache or a member lacking IWithParameters or
 * IWithParametersModifier leaves the parameters unchanged.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region SortParametersNormalizationRule
	public class SortParametersNormalizationRule : LocalsNormalizationRule {
		private SourceRange _Range;
		#region Constructors
		public SortParametersNormalizationRule() {
		}
		public SortParametersNormalizationRule(SourceRange range) {
			this._Range = range;
		}
		#endregion
		#region Private Methods
		private void SortParameters(IWithParameters member, List<IBaseVariable> newParametersList) {
			if (member == null)
				return;
			IWithParametersModifier modifier = member as IWithParametersModifier;
			if (modifier == null)
				return;
			// The parameters are copied first because removing them changes member.Parameters
			// while it is being read.
			List<IParameterElement> parameters = NormalizationUtils.ConvertToList<IParameterElement>(member.Parameters);
			for (int i = 0; i < parameters.Count; i++) {
				modifier.RemoveParameter(parameters[i]);
			}
			// Re-adding in list order makes the final parameter order exactly the sorted order.
			for (int i = 0; i < newParametersList.Count; i++) {
				modifier.AddParameter(newParametersList[i] as IParameterElement);
			}
		}
		#endregion
		#region ProcessLocals
		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			VariablesCache variablesCache = cache;
			if (variablesCache == null)
				return;
			// An empty range sorts by usage across the whole member; otherwise only usage within
			// the range decides the order.
			if(_Range.IsEmpty)
				variablesCache.SortByUsage();
			else
				variablesCache.SortByUsage(_Range);
			List<IBaseVariable> variables = NormalizationUtils.GetParametersAsVariablesList(variablesCache);
			SortParameters(element as IWithParameters, variables);
		}
		#endregion
	}
	#endregion
}
