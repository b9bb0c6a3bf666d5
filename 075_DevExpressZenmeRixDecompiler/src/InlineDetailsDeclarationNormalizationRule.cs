/*
 * Folds a local variable's declaration into the statement that alone uses it, such as a for,
 * using, fixed or foreach header, by replacing a principal element there with one built from the
 * declaration and then deleting the standalone declaration. ProcessLocals first records the full
 * ancestor chain of every reference to each local declaration. It then asks the registered
 * per-scope rules to map each reference to a scope and principal. Each scope is processed
 * afterwards: a principal is folded in only when every reference of its declaration lies inside
 * that scope. Those references are then dropped from the variables cache and the declaration node
 * is removed.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
namespace DevExpress.ZenmeRix.Decompiler {
    public class InlineDetailsDeclarationNormalizationRule : LocalsNormalizationRule {
        /// <summary>
        /// Per-scope strategy: locates a scope and principal from a reference and its ancestors,
        /// validates them, finds the declaration behind the principal and creates the element that
        /// replaces the principal.
        /// </summary>
        public interface IInternalProcessingRule {
            Type GetScopeType();
            void RetrieveScopeAndPrincipal(IElement reference, List<IElement> refParents,
                out IElement scope, out IElement principal);
            bool IsValidScope(IElement scope);
            bool IsValidScopePrincipal(IElement principalReference, IElement scope);
            IBaseVariable GetPrincipalDeclaration(IElement principal, VariablesCache variablesCache);
            IElement CreateElementForReplace(IBaseVariable principalDeclaration, IElement principal);
        }

        /// <summary>
        /// Keyed by the type each rule reports from GetScopeType; ProcessScope looks rules up by
        /// the scope's exact runtime type, not by a base type.
        /// </summary>
        Dictionary<Type, IInternalProcessingRule> _InternalRules = new Dictionary<Type, IInternalProcessingRule>();

        public InlineDetailsDeclarationNormalizationRule(List<IInternalProcessingRule> internalRules) {
            RegisterRules(internalRules);
        }

        #region private interfaces
        void RegisterRules(List<IInternalProcessingRule> internalRules) {
            foreach(var rule in internalRules) {
                Type et = rule.GetScopeType();
                // A later rule with the same scope type overwrites the earlier one instead of
                // throwing.
                if(_InternalRules.ContainsKey(et)) {
                    _InternalRules[et] = rule;
                    continue;
                }
                _InternalRules.Add(et, rule);
            }

        }

        /// <summary>
        /// Ancestors come out ordered from the root down to the immediate parent because each one
        /// is inserted at index 0; an element with no parent gives an empty list.
        /// </summary>
        List<IElement> GetParents(IElement element) {
            List<IElement> parents = new List<IElement>();
            IElement parent = element.Parent;
            while(parent != null) {
                parents.Insert(0, parent);
                parent = parent.Parent;
            }
            return parents;
        }

        /// <summary>
        /// The dictionary is created on first use and then shared across all variables; a reference
        /// element that is already present makes Dictionary.Add throw.
        /// </summary>
        void GetParents(List<IElement> elements, 
            ref Dictionary<IElement, List<IElement>> allRefParents) {
            if(allRefParents == null) {
                allRefParents = new Dictionary<IElement, List<IElement>>();
            }
            foreach(IElement elem in elements) {
                allRefParents.Add(elem, GetParents(elem));
            }
        }

        bool IsValidPrincipalReference(IElement reference, List<IElement> refParents, 
            out IElement scope, out IElement principal) {
            scope = principal = null;
            // Rules are tried in dictionary order and the first that accepts wins; on false, scope
            // and principal keep whatever the last rule produced.
            foreach(KeyValuePair<Type, IInternalProcessingRule> rule in _InternalRules) {
                IInternalProcessingRule internalRule = rule.Value;
                internalRule.RetrieveScopeAndPrincipal(reference, refParents, out scope, out principal);
                if(internalRule.IsValidScopePrincipal(principal, scope)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A reference counts when the scope appears anywhere in its ancestor chain and it is also
        /// in allReferences, so only references already collected in allRefParents can be found.
        /// </summary>
        List<IElement> GetReferencesInScope(IElement scope, 
            Dictionary<IElement, List<IElement>> allRefParents, List<IElement> allReferences) {
            List<IElement> scopeRefs = new List<IElement>();
            foreach(var item in allRefParents) {
                IElement reference = item.Key;
                List<IElement> parents = item.Value;
                for (int i = 0; i < parents.Count; i++) {
                    if (parents[i] == scope && allReferences.Contains(reference)) {
                        scopeRefs.Add(reference); 
                        break;
                    }
                }
            }
            return scopeRefs;
        }

        Dictionary<IElement, List<IElement>> GetScopesWithPrincipals(
            VariablesCache variablesCache, out Dictionary<IElement, List<IElement>> refParents) {
            var scopesWithPrincipal = new Dictionary<IElement, List<IElement>>();
            List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(variablesCache);
            refParents = null;
            foreach (IBaseVariable variable in variables) {
                // use only variable not parameter
                var varDeclStatement = variable as IVariableDeclarationStatement;
                // Parameters and other variables that are not declaration statements are skipped.
                if(varDeclStatement == null) {
                    continue;
                }
                List<IElement> references = (List<IElement>)variablesCache.GetReferences(varDeclStatement);
                GetParents(references, ref refParents);
                for(int i = 0; i < references.Count; i++) {
                    IElement reference = references[i];
                    IElement scope = null;
                    IElement principal = null;
                    // refParents was just filled for these references, so indexing by reference
                    // always finds an entry.
                    if(IsValidPrincipalReference(reference, refParents[reference], out scope, out principal)) {
                        // Several principals can share one scope and are grouped in its list.
                        if(scopesWithPrincipal.ContainsKey(scope)) {
                            scopesWithPrincipal[scope].Add(principal);
                        } else {
                            scopesWithPrincipal.Add(scope, new List<IElement>() { principal });
                        }
                    }
                }
            }
            return scopesWithPrincipal;
        }

        bool IsIndependentPrincipal(IInternalProcessingRule internalRule,IElement principal,
            IElement scope, Dictionary<IElement, List<IElement>> refParents,
                VariablesCache variablesCache, out IBaseVariable principalDeclaration,
                    out List<IElement> scopeReferences) {
            scopeReferences = null;
            // A principal whose rule finds no declaration is not processed further.
            principalDeclaration = internalRule.GetPrincipalDeclaration(principal, variablesCache);
            if(principalDeclaration == null) {
                return false;
            }
            List<IElement> references = (List<IElement>)variablesCache.GetReferences(principalDeclaration);
            scopeReferences = GetReferencesInScope(scope, refParents, references);
            // Independence means every reference to the declaration lies inside this scope; for
            // example, 3 references with 2 inside gives false and the declaration is left in
            // place.
            return scopeReferences.Count == references.Count;
        }

        void ProcessScope(IElement scope, Dictionary<IElement, List<IElement>> refParents,
            Dictionary<IElement,List<IElement>> scopesAndPrincipals,VariablesCache variablesCache) {
            List<IElement> principals = scopesAndPrincipals[scope];
            IInternalProcessingRule internalRule = _InternalRules[scope.GetType()];
            for(int i = 0; i < principals.Count; i++) {
                IBaseVariable principalDeclaration = null;
                List<IElement> scopeReferences = null;
                IElement principal = principals[i];
                if(IsIndependentPrincipal(internalRule, principal, scope, refParents,
                    variablesCache,out principalDeclaration,out scopeReferences)){
                    // The replacement is built from the declaration before RemoveDeclaration
                    // deletes that declaration.
                    InlineDeclaration(internalRule, principalDeclaration, principal);
                    RemoveDeclaration(principalDeclaration, scopeReferences, variablesCache);
                }
            }
        }

        void InlineDeclaration(IInternalProcessingRule internalRule, IBaseVariable principalDeclaration, IElement principal) {
            NormalizationUtils.ReplaceChildElement(principal, internalRule.CreateElementForReplace(principalDeclaration, principal));
        }

        void RemoveDeclaration(IBaseVariable principalDeclaration, List<IElement> scopeReferences, VariablesCache variablesCache) {
            // The cache entries are removed before the declaration node itself, keeping the cache
            // in step with the tree.
            foreach(IElement scopeReference in scopeReferences) {
                variablesCache.RemoveReference(principalDeclaration, scopeReference);
            }
            NormalizationUtils.RemoveChildElement(principalDeclaration);
        }
        #endregion

        protected override void ProcessLocals(IElement root, VariablesCache variablesCache) {
            Dictionary<IElement, List<IElement>> refParents = null;
            // All scopes and principals are gathered before the tree is edited, so the edits
            // cannot affect the search.
            Dictionary<IElement, List<IElement>> scopesAndPrincipals = GetScopesWithPrincipals(
                variablesCache, out refParents);
            foreach(KeyValuePair<IElement, List<IElement>> scopeAndPrincipal in scopesAndPrincipals) {
                ProcessScope(scopeAndPrincipal.Key, refParents, scopesAndPrincipals, variablesCache);
            }
        }

        /// <summary>
        /// Accepts every element; filtering is done by the per-scope rules.
        /// </summary>
        public override bool Supports(IElement element) {
            return true;
        }
    }
}
