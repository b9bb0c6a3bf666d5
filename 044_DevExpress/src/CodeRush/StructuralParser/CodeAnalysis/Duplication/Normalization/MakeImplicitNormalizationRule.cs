/*
 * Converts explicitly typed local declarations into implicit ImplicitVariable declarations that
 * carry a cloned initializer. Locals that are already implicit, or that have neither an
 * initializer nor an iteration expression, are skipped. Before the replacement, the variable is
 * unlinked from its declaration list. The cache, the context's inlined-expression tracking and
 * variable mapping, and the tree are then all pointed at the new declaration. ProcessLocals walks
 * a snapshot of the cache, since each replacement changes the cache.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class MakeImplicitNormalizationRule : LocalsNormalizationRule {

		/// <summary>
		/// Unlinks a variable from its doubly linked declaration list, as in int a = 1, b = 2;. It
		/// joins the neighbours to each other and clears the variable's own links, so the replaced
		/// declaration stands alone.
		/// </summary>
		private void RemoveFormDeclarationListIfNeeded(IVariableDeclarationStatement localDeclaration) {
			var variable = localDeclaration as Variable;
			if (variable == null || !variable.IsInDeclarationList) {
				return;
			}
			var prevVariable = variable.PreviousVariable;
			var nextVariable = variable.NextVariable;

			if (prevVariable != null) {
				prevVariable.SetNextVariable(nextVariable);
			}
			if (nextVariable != null) {
				nextVariable.SetPreviousVariable(prevVariable);
			}
			variable.SetPreviousVariable(null);
			variable.SetNextVariable(null);
		}

		private void ProcessLocal(IBaseVariable variable, VariablesCache variablesCache) {
			var localDeclaration = variable as IVariableDeclarationStatement;
			if (localDeclaration == null || localDeclaration is IImplicitVariable) {
				return;
			}
			IExpression expression = localDeclaration.Expression;
			bool hasIterationExpression = localDeclaration.HasIterationExpression;
			if (expression == null && !hasIterationExpression) {
				return;
			}
			RemoveFormDeclarationListIfNeeded(localDeclaration);
			Expression expressionClone = null;
			// With an iteration expression, the implicit variable gets no initializer and
			// expressionClone stays null.
			if (!hasIterationExpression) {
				var expressionClonePredecesor = Normalizer.CloneElement(expression) as IExpression;
				expressionClone = NormalizationUtils.ConvertToLanguageElement(expressionClonePredecesor) as Expression;
				if (expressionClone == null) {
					return;
				}
			}
			var implicitVariable = new ImplicitVariable(localDeclaration.Name, expressionClone);
			if (implicitVariable == null) {
				return;
			}
			implicitVariable.SetNameRange(variable.FirstNameRange.ToSourceRange());
			IImplicitVariable implicitResultDeclaration = NormalizationUtils.ReduceToCommonType(variable, implicitVariable) as IImplicitVariable;
			if (variablesCache != null) {
				// References recorded under the old initializer move to the new declaration's
				// expression before the declaration itself is swapped in the cache.
				variablesCache.ReplaceReferences(expression, implicitResultDeclaration.Expression);
				variablesCache.ReplaceDeclaration(localDeclaration, implicitResultDeclaration);
			}
			if (Normalizer.Context != null) {
				Normalizer.Context.ReplaceInlinedExpression(expression, implicitResultDeclaration.Expression);
				NormalizationElementMapping map = Normalizer.Context.GetVariableMapping();
				if (map != null) {
					map.ReplaceNormalization(variable, implicitResultDeclaration);
				}
			}
			NormalizationUtils.ReplaceChildElement(variable, implicitResultDeclaration);
		}

		protected override void ProcessLocals(IElement element, VariablesCache variablesCache) {
			var variables = NormalizationUtils.ConvertToList(variablesCache);
			// The count is taken once into i before the loop starts.
			for (int i = variables.Count, j = 0; j < i; j++) {
				var current = variables[j];
				ProcessLocal(current, variablesCache);
			}
		}

	}

}
