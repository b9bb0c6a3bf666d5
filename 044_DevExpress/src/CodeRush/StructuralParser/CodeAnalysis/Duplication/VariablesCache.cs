/*
 * Caches, for one scope, a list of variable declarations and a two-way index between each
 * declaration and the elements that reference it. The index is built once from the resolver
 * provider and then edited in place as expressions are rewritten. _ReferencesMap maps a
 * declaration to its reference list, and _DeclarationsMap maps each reference back to its
 * declaration. The Add, Remove and Replace methods change both maps together, and the Replace
 * methods also keep a variable's slot in _Variables. Sorting reorders _Variables by first usage,
 * which drives enumeration, the indexer and FindDeclarationByName.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class VariablesCache : IEnumerable<IBaseVariable>, IEquatable<VariablesCache>, ICloneable {
		IElement _Scope;
		/// <summary>
		/// Ordered declarations; duplicates passed to the constructor stay here even though each
		/// map holds one entry per declaration.
		/// </summary>
		List<IBaseVariable> _Variables;
		/// <summary>
		/// These lists are handed out by GetReferencesCore and edited in place, so every mutator
		/// works on the same list object.
		/// </summary>
		Dictionary<IBaseVariable, List<IElement>> _ReferencesMap;
		Dictionary<IElement, IBaseVariable> _DeclarationsMap;
		/// <summary>
		/// Used by Clone, which copies the fields directly instead of querying a provider.
		/// </summary>
		private VariablesCache() { }
		/// <summary>
		/// variables is enumerated twice, once here and once in GetReferencesMap, so it must yield
		/// the same items both times.
		/// </summary>
		public VariablesCache(INormalizationResolverProvider provider, IElement scope, IEnumerable<IBaseVariable> variables) {
			_Scope = scope;
			_Variables = new List<IBaseVariable>(variables);
			_ReferencesMap = GetReferencesMap(provider, scope, variables);
			_DeclarationsMap = GetDeclarationsMap(_ReferencesMap);
		}
		/// <summary>
		/// Queries the provider once per variable; for a repeated variable, the list from its first
		/// occurrence is kept and later results are discarded.
		/// </summary>
		Dictionary<IBaseVariable, List<IElement>> GetReferencesMap(INormalizationResolverProvider provider, IElement scope, IEnumerable<IBaseVariable> variables) {
			var map = new Dictionary<IBaseVariable, List<IElement>>();
			foreach (IBaseVariable variable in variables) {
				var referencesEnum = provider.GetReferences(scope, variable);
				List<IElement> referencesList = new List<IElement>(referencesEnum);
				if (!map.ContainsKey(variable))
					map.Add(variable, referencesList);
			}
			return map;
		}
		/// <summary>
		/// Declarations with no references get no reverse entries; a reference listed under two
		/// declarations maps to whichever pair is enumerated first.
		/// </summary>
		Dictionary<IElement, IBaseVariable> GetDeclarationsMap(Dictionary<IBaseVariable, List<IElement>> referencesMap) {
			var map = new Dictionary<IElement, IBaseVariable>();
			foreach (KeyValuePair<IBaseVariable, List<IElement>> pair in referencesMap) {
				IBaseVariable declaration = pair.Key;
				List<IElement> references = pair.Value;
				if (declaration == null || references == null || references.Count <= 0)
					continue;
				foreach (IElement reference in references) {
					if (!map.ContainsKey(reference))
						map.Add(reference, declaration);
				}
			}
			return map;
		}
		IElement GetFirstUsage(IBaseVariable variable) {
			List<IElement> references = GetReferencesCore(variable);
			if (references == null || references.Count == 0)
				return variable;
			IElement firstUsageElem = references[0];
			foreach (IElement element in references) {
				SourceRange elemLogRange = NormalizationUtils.GetLogicalRange(element);
				SourceRange firstUsageLogRange = NormalizationUtils.GetLogicalRange(firstUsageElem);
				if (!elemLogRange.IsEmpty && elemLogRange.Start < firstUsageLogRange.Start)
					firstUsageElem = element;
			}
			if (firstUsageElem != null)
				return firstUsageElem;
			return references[0];
		}
		/// <summary>
		/// Finds the first reference in tree order rather than by position. It walks, depth first,
		/// the descendants of the variable and of each following sibling, without testing the
		/// siblings themselves. It returns the earliest reference met, or the variable if none is
		/// found there.
		/// </summary>
		public IElement GetFirstUsageByTree(IBaseVariable variable) {
			List<IElement> references = GetReferencesCore(variable);
			if (references == null || references.Count == 0)
				return variable;
			IElement lastChild = variable;
			Queue<IElement> usageQueue = new Queue<IElement>();
			while (lastChild != null) {
				EnqueueReferencesInChildren(lastChild.Children, references, usageQueue);
				lastChild = lastChild.NextSibling;
			}
			if (usageQueue.Count > 0)
				return usageQueue.Peek();
			return variable;
		}
		/// <summary>
		/// Pre-order: a node is tested before its descendants, so queue order follows the tree;
		/// references.Contains is a linear search per node.
		/// </summary>
		void EnqueueReferencesInChildren(IEnumerable<IElement> children, List<IElement> references, Queue<IElement> usageQueue) {
			foreach (IElement child in children) {
				if (references.Contains(child))
					usageQueue.Enqueue(child);
				EnqueueReferencesInChildren(child.Children, references, usageQueue);
			}
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		/// <summary>
		/// Returns the live list stored in the map, or null for a null or unknown variable; callers
		/// inside the class mutate it directly.
		/// </summary>
		List<IElement> GetReferencesCore(IBaseVariable variable) {
			List<IElement> references;
			return variable != null && _ReferencesMap.TryGetValue(variable, out references) ? references : null;
		}
		/// <summary>
		/// Both lists are filled in ElementCollector order, so entry i of one is paired with entry
		/// i of the other by the Add and Replace methods.
		/// </summary>
		void CollectReferences(IExpression originalExpression, IExpression expression, out List<IElementReferenceExpression> originalExpressionsList, out List<IElementReferenceExpression> expressionsList) {
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IElementReferenceExpression));
			IElementCollection originalExpressionsCollection = ElementCollector.Collect(originalExpression, filter);
			originalExpressionsList = NormalizationUtils.ConvertToList<IElementReferenceExpression>(originalExpressionsCollection);
			IElementCollection expressionsCollection = ElementCollector.Collect(expression, filter);
			expressionsList = NormalizationUtils.ConvertToList<IElementReferenceExpression>(expressionsCollection);
		}
		void CollectDeclarations(IExpression originalExpression, IExpression expression, out List<IBaseVariable> originalExpressionsList, out List<IBaseVariable> expressionsList) {
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IBaseVariable));
			IElementCollection originalExpressionsCollection = ElementCollector.Collect(originalExpression, filter);
			originalExpressionsList = NormalizationUtils.ConvertToList<IBaseVariable>(originalExpressionsCollection);
			IElementCollection expressionsCollection = ElementCollector.Collect(expression, filter);
			expressionsList = NormalizationUtils.ConvertToList<IBaseVariable>(expressionsCollection);
		}
		/// <summary>
		/// Sorts _Variables, calling GetFirstUsage again on every comparison; List.Sort is not
		/// stable, so variables that compare equal may change order.
		/// </summary>
		void SortByUsage(List<IBaseVariable> collectionToSort, SourceRange range) {
			Comparison<IBaseVariable> comparison = delegate (IBaseVariable x, IBaseVariable y) {
				IElement firstUsageX = GetFirstUsage(x);
				IElement firstUsageY = GetFirstUsage(y);
				if (firstUsageX == null && firstUsageY == null)
					return 0;
				// With no range, parameters and null first usages sort last, and everything else
				// is ordered by logical start.
				bool rangeIsEmpty = range.IsEmpty;
				if (rangeIsEmpty && firstUsageX is IParameterElement && firstUsageY is IParameterElement)
					return 0;
				if ((firstUsageX == null) || (rangeIsEmpty && firstUsageX is IParameterElement))
					return 1;
				if ((firstUsageY == null) || (rangeIsEmpty && firstUsageY is IParameterElement))
					return -1;
				SourceRange xLogRange = NormalizationUtils.GetLogicalRange(firstUsageX);
				SourceRange yLogRange = NormalizationUtils.GetLogicalRange(firstUsageY);
				bool containsX = !rangeIsEmpty && range.Contains(xLogRange);
				bool containsY = !rangeIsEmpty && range.Contains(yLogRange);
				if (rangeIsEmpty || (containsX && containsY)) {
					if (xLogRange.Start > yLogRange.Start)
						return 1;
					if (xLogRange.Start == yLogRange.Start)
						return 0;
					return -1;
				}
				if (containsX)
					return -1;
				if (containsY)
					return 1;
				return 0;
			};
			_Variables.Sort(comparison);
		}
		/// <summary>
		/// Returns a copy, so callers cannot alter the cache's list; a null or unknown variable
		/// gives an empty sequence.
		/// </summary>
		public IEnumerable<IElement> GetReferences(IBaseVariable variable) {
			var copy = new List<IElement>();
			List<IElement> references = GetReferencesCore(variable);
			if (references != null)
				copy.AddRange(references);
			return copy;
		}
		/// <summary>
		/// Requires the declaration both in the ordered list and as a key of the reference map.
		/// </summary>
		public bool ContainsDeclaration(IBaseVariable declaration) {
			if (declaration == null)
				return false;
			return _Variables.Contains(declaration) && _ReferencesMap.ContainsKey(declaration);
		}
		/// <summary>
		/// Checks both directions: the reverse entry must exist and the declaration's list must
		/// still hold the reference.
		/// </summary>
		public bool ContainsReference(IElement reference) {
			if (reference == null)
				return false;
			if (!_DeclarationsMap.ContainsKey(reference))
				return false;
			IBaseVariable declaration = _DeclarationsMap[reference];
			return _ReferencesMap[declaration].Contains(reference);
		}
		public void SortByUsage() {
			SortByUsage(_Variables, SourceRange.Empty);
		}
		public void SortByUsage(SourceRange range) {
			SortByUsage(_Variables, range);
		}
		public IEnumerator<IBaseVariable> GetEnumerator() { return _Variables.GetEnumerator(); }
		public IBaseVariable GetDeclaration(IElement reference) {
			IBaseVariable declaration;
			return _DeclarationsMap.TryGetValue(reference, out declaration) ? declaration : null;
		}
		/// <summary>
		/// Exact, case-sensitive match; with several variables of one name, the first in current
		/// _Variables order wins, so sorting can change the result.
		/// </summary>
		public IBaseVariable FindDeclarationByName(string name) {
			if (string.IsNullOrEmpty(name))
				return null;
			foreach (IBaseVariable declaration in _Variables) {
				if (declaration.Name == name)
					return declaration;
			}
			return null;
		}
		/// <summary>
		/// Unlike GetReferences, returns null rather than an empty sequence when the name is empty
		/// or unknown.
		/// </summary>
		public IEnumerable<IElement> FindReferencesByName(string name) {
			if (string.IsNullOrEmpty(name))
				return null;
			IBaseVariable declaration = FindDeclarationByName(name);
			if (declaration == null)
				return null;
			return GetReferences(declaration);
		}
		public void RemoveDeclaration(IBaseVariable declaration) {
			RemoveDeclaration(declaration, false);
		}
		/// <summary>
		/// Unregisters the declaration from all three structures. With checkInitExpression set and
		/// an initializer present, it also drops that initializer's references and removes any
		/// declaration it used that is left with none.
		/// </summary>
		public void RemoveDeclaration(IBaseVariable declaration, bool checkInitExpression) {
			if (declaration == null)
				return;
			List<IElement> references;
			if (!_ReferencesMap.TryGetValue(declaration, out references))
				return;
			int index = _Variables.IndexOf(declaration);
			if (index >= 0)
				_Variables.RemoveAt(index);
			foreach (IElement reference in references) {
				if (_DeclarationsMap.ContainsKey(reference))
					_DeclarationsMap.Remove(reference);
			}
			_ReferencesMap.Remove(declaration);
			if (!checkInitExpression)
				return;
			IVariableDeclarationStatement variableDeclaration = declaration as IVariableDeclarationStatement;
			if (variableDeclaration == null)
				return;
			IExpression initExpression = variableDeclaration.Expression;
			if (initExpression == null)
				return;
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IElementReferenceExpression));
			List<IElementReferenceExpression> initReferences = NormalizationUtils.ConvertToList<IElementReferenceExpression>(ElementCollector.Collect(initExpression, filter));
			// Used declarations are gathered before RemoveReferences runs, because that call
			// deletes the reverse entries GetDeclaration relies on.
			List<IBaseVariable> usedDeclarations = new List<IBaseVariable>();
			foreach (IElementReferenceExpression initReference in initReferences) {
				IBaseVariable usedDeclaration = GetDeclaration(initReference);
				if (usedDeclaration != null && !usedDeclarations.Contains(usedDeclaration))
					usedDeclarations.Add(usedDeclaration);
			}
			RemoveReferences(initExpression);
			// Goes one level only, because the nested call passes checkInitExpression false.
			// Example: removing b in "int b = a + 1;" drops the reference to a; if that was a's
			// last reference, a is removed, but a's own initializer is left alone.
			foreach (IBaseVariable usedDeclaration in usedDeclarations) {
				List<IElement> usedRefs = GetReferencesCore(usedDeclaration);
				if (usedRefs != null && usedRefs.Count == 0)
					RemoveDeclaration(usedDeclaration);
			}
			RemoveUsedDeclarations(initExpression, true);
		}
		/// <summary>
		/// The reverse entry is dropped even when the declaration is unknown or its list lacks the
		/// reference; the declaration stays, even with an empty list.
		/// </summary>
		public void RemoveReference(IBaseVariable declaration, IElement reference) {
			if (declaration == null || reference == null)
				return;
			if (_DeclarationsMap.ContainsKey(reference))
				_DeclarationsMap.Remove(reference);
			List<IElement> references = GetReferencesCore(declaration);
			if (references == null || references.Count <= 0)
				return;
			references.Remove(reference);
		}
		/// <summary>
		/// Ignored when the reference already maps to any declaration or the declaration is
		/// unknown; to move a reference, call RemoveReference first.
		/// </summary>
		public void AddReference(IBaseVariable declaration, IElement reference) {
			if (declaration == null || reference == null)
				return;
			if (_DeclarationsMap.ContainsKey(reference) || !_ReferencesMap.ContainsKey(declaration))
				return;
			_ReferencesMap[declaration].Add(reference);
			_DeclarationsMap.Add(reference, declaration);
		}
		/// <summary>
		/// Moves the same reference list to newVariable and keeps oldVariable's slot in _Variables;
		/// a null newVariable removes the declaration and unmaps its references. Dictionary.Add
		/// throws if newVariable is already a key.
		/// </summary>
		public void ReplaceDeclaration(IBaseVariable oldVariable, IBaseVariable newVariable) {
			List<IElement> references;
			if (!_ReferencesMap.TryGetValue(oldVariable, out references))
				return;
			foreach (IElement reference in references) {
				if (!_DeclarationsMap.ContainsKey(reference))
					continue;
				_DeclarationsMap.Remove(reference);
				if (newVariable != null)
					_DeclarationsMap.Add(reference, newVariable);
			}
			_ReferencesMap.Remove(oldVariable);
			if (newVariable != null)
				_ReferencesMap.Add(newVariable, references);
			int index = _Variables.IndexOf(oldVariable);
			if (index >= 0) {
				_Variables.RemoveAt(index);
				if (newVariable != null)
					_Variables.Insert(index, newVariable);
			}
		}
		/// <summary>
		/// Order matters: the reference is unmapped first, so AddReferences skips it when it lies
		/// inside originalExpression. The other references there keep their entries, and their
		/// counterparts in expression are added beside them. Declarations inside originalExpression
		/// are then swapped for their counterparts.
		/// </summary>
		public void ReplaceReference(IBaseVariable declaration, IElement reference, IExpression originalExpression, IExpression expression) {
			if (declaration == null || reference == null || originalExpression == null || expression == null)
				return;
			RemoveReference(declaration, reference);
			AddReferences(originalExpression, expression);
			ReplaceDeclarations(originalExpression, expression);
		}
		/// <summary>
		/// References are paired by their index in collection order. Both expressions are expected
		/// to have the same shape, and a reference with a missing counterpart is skipped.
		/// </summary>
		private void AddReferences(IExpression originalExpression, IExpression expression){
			if(originalExpression == null || expression == null)
				return;
			List<IElementReferenceExpression> originalExpressionsList, expressionsList;
			CollectReferences(originalExpression, expression, out originalExpressionsList, out expressionsList);
			for(int i = 0; i < originalExpressionsList.Count; i++) {
				IElementReferenceExpression originalExpr = originalExpressionsList[i];
				IBaseVariable declaration = GetDeclaration(originalExpr);
				if(declaration == null)
					continue;
				IElementReferenceExpression updatedExpression = i < expressionsList.Count ? expressionsList[i] : null;
				if(updatedExpression == null)
					continue;
				// Original references stay registered; the counterpart is appended rather than
				// substituted, and an existing entry is not added twice.
				List<IElement> references = _ReferencesMap[declaration];
				if((references != null) && (!references.Contains(updatedExpression)))
					_ReferencesMap[declaration].Add(updatedExpression);
				if(!_DeclarationsMap.ContainsKey(updatedExpression))
					_DeclarationsMap.Add(updatedExpression, declaration);
			}
		}
		/// <summary>
		/// Each declaration the cache knows is replaced by its counterpart, keeping its references
		/// and its position in _Variables; one without a counterpart is removed. Example: the
		/// original declares x and y, the new expression only x2, so x becomes x2 and y is removed.
		/// </summary>
		public void ReplaceDeclarations(IExpression originalExpression, IExpression expression) {
			if (originalExpression == null || expression == null)
				return;
			List<IBaseVariable> originalExpressionsList, expressionsList;
			CollectDeclarations(originalExpression, expression, out originalExpressionsList, out expressionsList);
			for (int i = 0; i < originalExpressionsList.Count; i++) {
				IBaseVariable originalVariable = originalExpressionsList[i];
				if (!_ReferencesMap.ContainsKey(originalVariable))
					continue;
				IBaseVariable updatedVariable = i < expressionsList.Count ? expressionsList[i] : null;
				if (updatedVariable == null) {
					RemoveDeclaration(originalVariable);
					continue;
				}
				List<IElement> references = _ReferencesMap[originalVariable];
				foreach (IElement reference in references) {
					if (_DeclarationsMap.ContainsKey(reference))
						_DeclarationsMap.Remove(reference);
					_DeclarationsMap.Add(reference, updatedVariable);
				}
				if (!_ReferencesMap.ContainsKey(updatedVariable))
					_ReferencesMap.Add(updatedVariable, references);
				if (_ReferencesMap.ContainsKey(originalVariable))
					_ReferencesMap.Remove(originalVariable);
				int index = _Variables.IndexOf(originalVariable);
				if (index >= 0)
					_Variables.RemoveAt(index);
				_Variables.Insert(index, updatedVariable);
			}
		}
		/// <summary>
		/// Unlike AddReferences, swaps each known reference for its counterpart instead of adding
		/// it beside the original; a reference without a counterpart is removed.
		/// </summary>
		public void ReplaceReferences(IExpression originalExpression, IExpression expression) {
			if (originalExpression == null || expression == null)
				return;
			List<IElementReferenceExpression> originalExpressionsList, expressionsList;
			CollectReferences(originalExpression, expression, out originalExpressionsList, out expressionsList);
			for (int i = 0; i < originalExpressionsList.Count; i++) {
				IElementReferenceExpression originalExpr = originalExpressionsList[i];
				IBaseVariable declaration = GetDeclaration(originalExpr);
				if (declaration == null)
					continue;
				IElementReferenceExpression updatedExpr = i < expressionsList.Count ? expressionsList[i] : null;
				if (updatedExpr == null) {
					RemoveReference(declaration, originalExpr);
					continue;
				}
				List<IElement> references = _ReferencesMap[declaration];
				if (references != null && references.Count > 0)
					NormalizationUtils.Replace<IElement>(references, originalExpr, updatedExpr);
				_DeclarationsMap.Remove(originalExpr);
				if (!_DeclarationsMap.ContainsKey(updatedExpr))
					_DeclarationsMap.Add(updatedExpr, declaration);
			}
		}
		/// <summary>
		/// Declarations stay in the cache even if this leaves them with no references.
		/// </summary>
		public void RemoveReferences(IExpression originalExpression) {
			if (originalExpression == null)
				return;
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IElementReferenceExpression));
			IElementCollection originalReferencesCollection = ElementCollector.Collect(originalExpression, filter);
			List<IElementReferenceExpression> originalReferencesList = NormalizationUtils.ConvertToList<IElementReferenceExpression>(originalReferencesCollection);
			for (int i = 0; i < originalReferencesList.Count; i++) {
				IElementReferenceExpression originalExpr = originalReferencesList[i];
				IBaseVariable declaration = GetDeclaration(originalExpr);
				if (declaration == null)
					continue;
				RemoveReference(declaration, originalExpr);
			}
		}
		public void RemoveUsedDeclarations(IExpression expression) {
			RemoveUsedDeclarations(expression, false);
		}
		/// <summary>
		/// Removes each declaration referenced from expression; with checkReferences true, only
		/// those whose reference list is already empty.
		/// </summary>
		public void RemoveUsedDeclarations(IExpression expression, bool checkReferences) {
			if (expression == null)
				return;
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IElementReferenceExpression));
			IElementCollection usedReferencesCollection = ElementCollector.Collect(expression, filter);
			List<IElementReferenceExpression> usedReferencesList = NormalizationUtils.ConvertToList<IElementReferenceExpression>(usedReferencesCollection);
			for (int i = 0; i < usedReferencesList.Count; i++) {
				IElementReferenceExpression originalExpr = usedReferencesList[i];
				IBaseVariable declaration = GetDeclaration(originalExpr);
				if (declaration == null)
					continue;
				if (checkReferences) {
					List<IElement> refs = GetReferencesCore(declaration);
					if (refs != null && refs.Count > 0)
						continue;
				}
				RemoveDeclaration(declaration);
			}
		}
		public IElement Scope { get { return _Scope; } }
		public int Count { get { return _Variables.Count; } }
		/// <summary>
		/// Indexes the current order, which changes after sorting, removals and replacements.
		/// </summary>
		public IBaseVariable this[int index] { get { return _Variables[index]; } }
		/// <summary>
		/// Compares contents regardless of order in _Variables and in each reference list; the
		/// scopes are compared by reference.
		/// </summary>
		public bool Equals(VariablesCache other) {
			if (_Scope != other._Scope)
				return false;
			if (_Variables.Count != other._Variables.Count)
				return false;
			foreach (IBaseVariable variable in _Variables) {
				if (!other._Variables.Contains(variable))
					return false;
			}
			foreach (IBaseVariable variable in other._Variables) {
				if (!_Variables.Contains(variable))
					return false;
			}
			if (_DeclarationsMap.Count != other._DeclarationsMap.Count)
				return false;
			foreach (KeyValuePair<IElement, IBaseVariable> pair in _DeclarationsMap) {
				if (!other._DeclarationsMap.ContainsKey(pair.Key))
					return false;
				if (pair.Value != other._DeclarationsMap[pair.Key])
					return false;
			}
			if (_ReferencesMap.Count != other._ReferencesMap.Count)
				return false;
			foreach (KeyValuePair<IBaseVariable, List<IElement>> pair in _ReferencesMap) {
				if (!other._ReferencesMap.ContainsKey(pair.Key))
					return false;
				List<IElement> thisList = pair.Value;
				List<IElement> otherList = other._ReferencesMap[pair.Key];
				if (thisList.Count != otherList.Count)
					return false;
				foreach (IElement element in thisList) {
					if (!otherList.Contains(element))
						return false;
				}
				foreach (IElement element in otherList) {
					if (!thisList.Contains(element))
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Shallow copy: the list and both dictionaries are new, but each reference list is shared
		/// with the original. AddReference or RemoveReference on one cache therefore changes the
		/// other's lists while leaving the other's reverse map untouched.
		/// </summary>
		public object Clone() {
			VariablesCache result = new VariablesCache();
			result._Scope = _Scope;
			result._Variables = new List<IBaseVariable>(_Variables);
			result._ReferencesMap = new Dictionary<IBaseVariable, List<IElement>>(_ReferencesMap);
			result._DeclarationsMap = new Dictionary<IElement, IBaseVariable>(_DeclarationsMap);
			return result;
		}
	}
}
