/*
 * ProcessLocals builds a filtered collection from a copy of the cache and runs the inherited
 * ProcessLocal over it with one ParentsTable. Range handling, name mapping and reference renaming
 * therefore stay those of the base class. When nothing survives the filter, it returns before
 * creating a table.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region RenameLocalsNormalizationRule
	/// <summary>
	/// Variant that renames only the local variables held in the cache, with null entries and
	/// parameters dropped before any names are assigned.
	/// </summary>
	public class RenameLocalsNormalizationRule : RenameLocalsAndParamsNormalizationRule {
		public RenameLocalsNormalizationRule() {
		}
		public RenameLocalsNormalizationRule(SourceRange range)
			: base(range) {
		}
		/// <summary>
		/// A variable counts as a parameter only by implementing IParameterElement.
		/// </summary>
		private bool IsParam(IBaseVariable var) {
			if (var is IParameterElement)
				return true;
			return false;
		}
		#region ProcessLocals
		protected override void ProcessLocals(IElement element, VariablesCache variablesCache) {
			List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(variablesCache);
			IElementCollection filteredVariables = new IElementCollection();
			int count;
			{
				count = variables.Count;
				for (int i = 0; i < count; i++) {
					IBaseVariable var = variables[i];
					if (var != null && !IsParam(var))
						filteredVariables.Add(var);
				}
			}
			if (filteredVariables.Count == 0)
				return;
			ParentsTable pt = new ParentsTable(element);
			for (int i = 0; i < filteredVariables.Count; i++) {
				// Every entry was added as a non-null IBaseVariable, so the cast back succeeds.
				IBaseVariable var = filteredVariables[i] as IBaseVariable;
				ProcessLocal(var, pt, variablesCache);
			}
		}
		#endregion
	}
	#endregion
}
