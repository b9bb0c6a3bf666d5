/*
 * Decides whether a method parameter can be replaced by the values taken from it, and which
 * parameters could then be removed. AnalyzeTarget is called for each target method: it wraps each
 * usage of the parameter, or each reference to a non-private member, in a ParamWrapper. It fails
 * on the first usage that can't be replaced, and otherwise merges the unique wrappers into
 * TypeMemberUsages. Each analysis also counts how many wrappers use each parameter index and
 * records, in a shared per-index flag, whether those counts cover every reference to that
 * parameter in the method. GetParamIndexesToRemove and NeedDecomposeParameter read the state left
 * by the AnalyzeTarget calls.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
namespace Refactor_DecomposeParameters {
    public class ParameterAnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction {
        private int _ParamIndex;
        private List<ParamWrapper> _TypeMemberUsages;
        /// <summary>
        /// Tri-state per parameter index: null means not analyzed yet, true means every reference
        /// to it is covered by wrappers, and false means it is not, after which the index is never
        /// reconsidered.
        /// </summary>
        private Dictionary<int, bool?> _ParamReplacementInfo;
        private Method _MethodDeclaration;
        private IMemberElement _TypeMember;
        private ReferenceExpressionBase _MemberReference;
        private string _MemberReferenceLocation;
        /// <summary>
        /// Without a member reference, _TypeMember stays null, so AnalyzeTarget always takes the
        /// parameter-usage path.
        /// </summary>
        public ParameterAnalyzeInstruction(Method method, int paramIndex)
            : this(method, paramIndex, null) {
        }
        public ParameterAnalyzeInstruction(Method method, int paramIndex, ReferenceExpressionBase memberReference) :
            base() {
            _MethodDeclaration = method;
            _ParamIndex = paramIndex;
            _MemberReference = memberReference;
            _TypeMember = memberReference != null ? CodeRush.Source.GetDeclaration(memberReference) as IMemberElement : null;
            _MemberReferenceLocation = memberReference != null ? Utils.GetPropertyOrFieldLocation(memberReference) : null;
            _TypeMemberUsages = new List<ParamWrapper>();
            _ParamReplacementInfo = new Dictionary<int, bool?>();
            // Every index starts undecided, so GetParamIndexesToRemove returns nothing until an
            // analysis marks one true.
            for (int i = 0; i < method.Parameters.Count; i++) {
                _ParamReplacementInfo.Add(i, null);
            }
        }
        private Param GetParameter(Method method) {
            if (method == null)
                return null;
            // An index past the end, e.g. 3 for a method with 3 parameters, yields null, which
            // AnalyzeTarget treats as failure.
            if (_ParamIndex < 0 || _ParamIndex > method.Parameters.Count - 1)
                return null;
            return method.Parameters[_ParamIndex] as Param;
        }
        private bool HasParamWrapper(List<ParamWrapper> wrappers, string fullName) {
            return Utils.GetParamWrapper(wrappers, fullName) != null;
        }
        private void CollectUniqParamWrapper(List<ParamWrapper> wrappers, ParamWrapper wrapper) {
            if (wrappers == null || wrapper == null)
                return;
            // Wrappers are unique by property or field location; a second usage of the same
            // location is left out of the list but is still counted by CollectParamUsages.
            if (Utils.GetParamWrapper(wrappers, wrapper.PropertyOrFieldLocation) == null) {
                wrappers.Add(wrapper);
            }
        }
        /// <summary>
        /// Adds one to the count of each parameter index the wrapper uses; e.g. two wrappers that
        /// both use index 0 leave paramUsages[0] at 2.
        /// </summary>
        private void CollectParamUsages(Dictionary<int, int> paramUsages, ParamWrapper wrapper) {
            foreach (int i in wrapper.GetUsedParamIndexes()) {
                int counter = 0;
                if (paramUsages.ContainsKey(i)) {
                    counter = paramUsages[i];
                }
                counter++;
                paramUsages[i] = counter;
            }
        }
        private List<ParamWrapper> AnalyzePublicMemberUsages(SourceTreeResolver resolver, Method scope, Param param, IElementCollection references, out bool canRepalce) {
            canRepalce = true;
            // With no method or no references this reports success with an empty list.
            if (scope == null || references == null)
                return new List<ParamWrapper>();
            Dictionary<int, int> paramUsages = new Dictionary<int, int>();
            List<ParamWrapper> list = new List<ParamWrapper>();
            // The first reference that Utils rejects, or whose wrapper has outer usages, sets
            // canRepalce to false and stops the loop, but the parameter flags are still updated
            // from the wrappers counted before it.
            for (int i = references.Count, j = 0; j < i; j++) {
                IElement element = references[j];
                if (element != null) {
                    // References that are not expressions are skipped rather than failing the
                    // analysis, unlike in AnalyzeParamUsages.
                    Expression expr = element.ToLanguageElement() as Expression;
                    if (expr != null) {
                        if (!Utils.CanReplacePublicMemberReference(resolver, expr)) {
                            canRepalce = false;
                            break;
                        }
                        ParamWrapper w = new ParamWrapper(resolver, scope, param, expr);
                        if (w.ReplacementHasOuterUsages) {
                            canRepalce = false;
                            break;
                        }
                        CollectUniqParamWrapper(list, w);
                        CollectParamUsages(paramUsages, w);
                    }
                }
            }
            CollectParametersToReplace(scope, paramUsages);
            return list;
        }
        private List<ParamWrapper> AnalyzeParamUsages(SourceTreeResolver resolver, Method scope, Param param, out bool canRepalce) {
            canRepalce = true;
            if (scope == null)
                return new List<ParamWrapper>();
            System.Collections.ArrayList usages = param.References;
            if (usages == null)
                return new List<ParamWrapper>();
            Dictionary<int, int> paramUsages = new Dictionary<int, int>();
            List<ParamWrapper> list = new List<ParamWrapper>();
            for (int i = usages.Count, j = 0; j < i; j++) {
                // Any reference that is not a reference expression fails the whole analysis.
                IReferenceExpression refExpr = usages[j] as IReferenceExpression;
                if (refExpr == null) {
                    canRepalce = false;
                    break;
                }
                // A null result from Utils for this reference also fails the analysis.
                Expression expr = Utils.GetEndExpressionWithOutAssignment(resolver, refExpr) as Expression;
                if (expr == null) {
                    canRepalce = false;
                    break;
                }
                ParamWrapper w = new ParamWrapper(resolver, scope, param, expr);
                if (w.ReplacementHasOuterUsages) {
                    canRepalce = false;
                    break;
                }
                CollectUniqParamWrapper(list, w);
                CollectParamUsages(paramUsages, w);
            }
            CollectParametersToReplace(scope, paramUsages);
            return list;
        }
        /// <summary>
        /// Marks an index true only when the wrappers' use count equals the number of references
        /// FindAllReferences finds in the method; e.g. 3 counted uses against 3 references gives
        /// true, against 4 gives false.
        /// </summary>
        private void CollectParametersToReplace(Method method, Dictionary<int, int> paramUsages) {
            if (method == null || paramUsages == null)
                return;
            foreach (int index in paramUsages.Keys) {
                if (_ParamReplacementInfo.ContainsKey(index) && index >= 0 && index < method.Parameters.Count) {
                    // An index already false is skipped, so it can never become true again; a true
                    // index is recomputed and may turn false.
                    if (_ParamReplacementInfo[index].HasValue) {
                        if (!_ParamReplacementInfo[index].Value)
                            continue;
                    }
                    Param param = method.Parameters[index] as Param;
                    if (param != null) {
                        int i = paramUsages[index];
                        IElementCollection references = param.FindAllReferences(method);
                        int j = references != null ? references.Count : 0;
                        _ParamReplacementInfo[index] = (j == i);
                    }
                }
            }
        }
        public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target) {
            // Targets that are not methods are accepted without analysis.
            if (target == null || !(target is IMethodElement))
                return true;
            Method method = target.ToLanguageElement() as Method;
            Param param = GetParameter(method);
            if (method == null || param == null)
                return false;
            bool res;
            List<ParamWrapper> usages;
            // Non-private members are analyzed through the references Utils gathers for them; a
            // private member, or no member at all, uses the parameter's own references.
            if (_TypeMember != null && _TypeMember.Visibility != MemberVisibility.Private) {
                IElementCollection references = Utils.GetPublicMemberReferences(method, param, _TypeMember, _MemberReferenceLocation);
                usages = AnalyzePublicMemberUsages(resolver, method, param, references, out res);
            }
            else {
                usages = AnalyzeParamUsages(resolver, method, param, out res);
            }
            if (res) {
                Utils.AddUniqParameters(_TypeMemberUsages, usages);
            }
            else {
                // A failure on any target discards all wrappers gathered so far, so
                // NeedDecomposeParameter is false until a later successful call adds more.
                _TypeMemberUsages.Clear();
            }
            return res;
        }
        /// <summary>
        /// Returns the indexes whose flag is true, in the dictionary's key order.
        /// </summary>
        public int[] GetParamIndexesToRemove() {
            List<int> result = new List<int>();
            foreach (int index in _ParamReplacementInfo.Keys) {
                bool? val = _ParamReplacementInfo[index];
                if (val.HasValue && val.Value)
                    result.Add(index);
            }
            return result.ToArray();
        }
        public Method MethodDeclaration {
            get { return _MethodDeclaration; }
        }
        public int ParamIndex {
            get { return _ParamIndex; }
        }
        public bool NeedDecomposeParameter {
            // True when at least one wrapper remains after the analyses.
            get { return _TypeMemberUsages != null && _TypeMemberUsages.Count > 0; }
        }
        public ReferenceExpressionBase MemberReference {
            get { return _MemberReference; }
        }
        public List<ParamWrapper> TypeMemberUsages {
            get { return _TypeMemberUsages; }
        }
    }
}
