/*
 * Gives every cached local and parameter a generated name. ProcessLocals copies the cache into a
 * list and passes each variable, with one shared ParentsTable, to ProcessLocal. ProcessLocal takes
 * the new name from that table, records the old name in the context's variable mapping when one
 * exists, and renames every reference and then the declaration. With a non-empty range, a variable
 * declared outside the range is renamed only if one of its references falls inside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region RenameLocalsAndParamsNormalizationRule
	public class RenameLocalsAndParamsNormalizationRule : LocalsNormalizationRule {
		#region Members
			/// <summary>
			/// An empty range turns off the range test in ProcessLocal.
			/// </summary>
			SourceRange _Range;
		#endregion
		#region Constructors
		public RenameLocalsAndParamsNormalizationRule() {
		}
		public RenameLocalsAndParamsNormalizationRule(SourceRange range) {
			this._Range = range;
		}
		#endregion
		#region ProcessLocal
		protected void ProcessLocal(IBaseVariable variable, ParentsTable pt, VariablesCache cache) {
			if (variable == null || pt == null)
				return;
			IElement parentElement = pt.StartElement;
			if (parentElement == null)
				return;
			// Without a cache, the references are searched for from the ParentsTable's start
			// element.
			IEnumerable<IElement> references = cache != null ? cache.GetReferences(variable) : Normalizer.GetReferences(parentElement, variable);
			if (references == null)
				return;
			// Suppose the range covers a block and the variable is declared before it. A reference
			// inside the block gets the variable renamed; if every reference lies outside, the
			// variable keeps its name.
			if (!_Range.IsEmpty && !_Range.Contains(variable.FirstNameRange)) {
				bool referenceInRange = false;
				foreach (IElement reference in references) {
					if (_Range.Contains(reference.FirstNameRange)) {
						referenceInRange = true;
						break;
					}
				}
				if (!referenceInRange)
					return;
			}
			// The name comes from the table shared by the whole ProcessLocals run, so the same
			// table must be used for every variable of that run.
			string normalizationName = pt.AddElement(variable);
			// With no context or no mapping, the rename still happens but the old name is not
			// recorded.
			NormalizationElementMapping mapping = Normalizer.Context == null ? null : Normalizer.Context.GetVariableMapping();
			if (mapping != null)
				mapping.AddNormalizationName(normalizationName, variable.Name);
			foreach (IElement reference in references) {
				NormalizationUtils.SetName(reference, normalizationName);
			}
			NormalizationUtils.SetName(variable, normalizationName);
		}
		#endregion
		#region ProcessLocals
		protected override void ProcessLocals(IElement element, VariablesCache variablesCache) {
			List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(variablesCache);
			int count = variables.Count;
			ParentsTable pt = new ParentsTable(element);
			for (int i = 0; i < count; i++) {
				IBaseVariable var = variables[i];
				ProcessLocal(var, pt, variablesCache);
			}
		}
		#endregion
		#region Properties
		protected SourceRange Range { get { return _Range; } }
		#endregion
	}
	#endregion
}
