/*
 * Holds state that normalization rules share for one run. It keeps a mapping from original
 * variables to their normalized forms, a list of expressions produced by inlining variables, and
 * optionally a VariablesCache built over the original scope before any rewriting. Rules register
 * inlined clones and call ReplaceInlinedExpression when they replace an expression, so the tracked
 * list follows the nodes now in the tree. Queries for original variables use the original cache
 * when it exists and fall back on the mapping otherwise.
 */
using System;
using System.Collections.Generic;

using ExpressionsList = System.Collections.Generic.List<DevExpress.CodeRush.StructuralParser.IExpression>;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {

	public class NormalizationContext {

		private NormalizationElementMapping _VariableMapping;
		private List<IElement> _InlinedVariablesExpressions;
		private VariablesCache _OriginalVariablesCache;

		public NormalizationContext() {
			_VariableMapping = new NormalizationElementMapping();
			_InlinedVariablesExpressions = new List<IElement>();
		}

		/// <summary>
		/// Nothing is cached when either argument is null; later queries then go to the mapping.
		/// </summary>
		public void RegisterOriginalScope(IElement originalScope, INormalizationResolverProvider resolverProvider) {
			if (originalScope == null || resolverProvider == null) {
				return;
			}
			_OriginalVariablesCache = resolverProvider.BuildVariablesCache(originalScope);
		}

		internal IEnumerable<IBaseVariable> GetOriginalVariables() {
			return GetOriginalVariables(null);
		}

		/// <summary>
		/// With paramToDeclarationMap, an original variable found as a key is replaced by its
		/// mapped value if that is a variable and dropped otherwise; variables not in the map pass
		/// through unchanged.
		/// </summary>
		internal IEnumerable<IBaseVariable> GetOriginalVariables(IDictionary<IElement, IElement> paramToDeclarationMap) {
			if (_OriginalVariablesCache == null) {
				return _VariableMapping.GetOriginalVariables();
			}
			var result = new List<IBaseVariable>();
			foreach(IBaseVariable originalVariable in _OriginalVariablesCache) {
				if(paramToDeclarationMap != null && paramToDeclarationMap.ContainsKey(originalVariable)) {
					var declaration = paramToDeclarationMap[originalVariable] as IBaseVariable;
					if(declaration != null) {
						result.Add(declaration);
					}
				}
				else {
					result.Add(originalVariable);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns an empty list when there is no original cache or the variable is not in it.
		/// </summary>
		public IEnumerable<IElement> GetOriginalReferences(IBaseVariable variable) {
			if (_OriginalVariablesCache == null || !_OriginalVariablesCache.ContainsDeclaration(variable)) {
				return new List<IElement>();
			}
			return _OriginalVariablesCache.GetReferences(variable);
		}

		public void RegisterVariable(IElement original, IElement normalization) {
			_VariableMapping.RegisterElement(original, normalization);
		}

		public bool IsInlinedVariableExpression(IElement expression) {
			return _InlinedVariablesExpressions.Contains(expression);
		}

		public void RegisterInlinedVariableExpression(IElement inlinedVariableExpression) {
			_InlinedVariablesExpressions.Add(inlinedVariableExpression);
		}

		/// <summary>
		/// Collects every expression node of both trees in collector order, so positions line up
		/// when the new tree is a clone of the original.
		/// </summary>
		private void CollectExpressions(IExpression originalExpression, IExpression expression, out ExpressionsList originalExpressionsList, out ExpressionsList expressionsList) {
			var filter = new ElementTypeFilter(typeof(IExpression));
			var originalCollection = ElementCollector.Collect(originalExpression, filter);
			originalExpressionsList = NormalizationUtils.ConvertToList<IExpression>(originalCollection);
			var expressionCollection = ElementCollector.Collect(expression, filter);
			expressionsList = NormalizationUtils.ConvertToList<IExpression>(expressionCollection);
		}

		/// <summary>
		/// Pairs nodes by index: if the original's i-th expression node is tracked as inlined, it
		/// is replaced in the list by the new tree's i-th node. Example: a tracked node at index 2
		/// of the original is swapped for index 2 of the clone. When the new tree has no node at
		/// that index, the original stays tracked.
		/// </summary>
		public void ReplaceInlinedExpression(IElement originalElement, IElement newElement) {
			IExpression originalExpression = originalElement as IExpression;
			IExpression expression = newElement as IExpression;
			if (originalExpression == null || expression == null) {
				return;
			}
			ExpressionsList originalList;
			ExpressionsList list;
			CollectExpressions(originalExpression, expression, out originalList, out list);
			for (int i = 0; i < originalList.Count; i++) {
				IExpression originalExpr = originalList[i];
				if (_InlinedVariablesExpressions.Contains(originalExpr)) {
					IExpression expr = i < list.Count ? list[i] : null;
					if (expr != null) {
						_InlinedVariablesExpressions.Remove(originalExpr);
						_InlinedVariablesExpressions.Add(expr);
					}
				}
			}
		}

		public NormalizationElementMapping GetVariableMapping() {
			return _VariableMapping;
		}

		internal IEnumerable<IElement> InlinedVariablesExpressions {
			get {
				return _InlinedVariablesExpressions;
			}
		}

	}

}
