/*
 * Removes locals that nothing references. For each cached variable whose reference list is null or
 * empty, it drops the references recorded inside its initializer when it is a declaration
 * statement. It then removes the declaration from the cache and deletes the node from the tree.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region RemoveUnusedLocalsNormalizationRule
	public class RemoveUnusedLocalsNormalizationRule : LocalsNormalizationRule {
		#region ProcessLocals
		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			// The cache is copied into a list first because the loop removes declarations from
			// that same cache.
			List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(cache);
			foreach (IBaseVariable var in variables) {
				IEnumerable<IElement> referencesAsEnumerable = cache.GetReferences(var);
				List<IElement> referencesAsList = null;
				if (referencesAsEnumerable != null) {
					referencesAsList = new List<IElement>(referencesAsEnumerable);
				}
				if (referencesAsList == null || referencesAsList.Count == 0) {
					IVariableDeclarationStatement varDec = var as IVariableDeclarationStatement;
					if (varDec != null)
						cache.RemoveReferences(varDec.Expression);
					cache.RemoveDeclaration(var);
					NormalizationUtils.RemoveChildElement(var);
				}
			}
		}
		#endregion
	}
	#endregion
}
