using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    /// <summary>
    /// Moves a local's declaration into the header of the statement (for, using, fixed) whose
    /// initializer assigns it: the principal is that assignment, which becomes the initialized
    /// declaration.
    /// </summary>
    public abstract class InitalizerProcessingRule : InlineDetailsDeclarationNormalizationRule.IInternalProcessingRule {
        readonly SourceTreeNormalizer _Normalizer;

        protected InitalizerProcessingRule(SourceTreeNormalizer normalizer) {
            _Normalizer = normalizer;
        }
        protected SourceTreeNormalizer Normalizer { get { return _Normalizer; } }

        public abstract Type GetScopeType();
        public abstract bool IsValidScope(IElement scope);
        protected abstract bool IsInitalizer(IElement scope, IElement principal);

        /// <summary>
        /// The nearest parent of the reference that is this rule's scope, and the element of the
        /// path from the scope down to the reference that the scope holds directly.
        /// </summary>
        public void RetrieveScopeAndPrincipal(IElement reference, List<IElement> refParents, out IElement scope, out IElement principal) {
            scope = principal = null;
            IElement child = reference;
            for(int i = refParents.Count - 1; i >= 0; i--) {
                if(IsValidScope(refParents[i])) {
                    scope = refParents[i];
                    principal = child;
                    return;
                }
                child = refParents[i];
            }
        }
        /// <summary>True where the principal is an assignment to a local among the scope's initializers.</summary>
        public bool IsValidScopePrincipal(IElement principalReference, IElement scope) {
            if(scope == null || principalReference == null || !IsValidScope(scope) || !IsInitalizer(scope, principalReference))
                return false;
            return GetAssignedReference(principalReference) != null;
        }
        public IBaseVariable GetPrincipalDeclaration(IElement principal, VariablesCache variablesCache) {
            IElement reference = GetAssignedReference(principal);
            return reference == null ? null : variablesCache.GetDeclaration(reference);
        }
        /// <summary>The declaration of the local, initialized with the value the principal assigned.</summary>
        public virtual IElement CreateElementForReplace(IBaseVariable principalDeclaration, IElement principal) {
            Variable declaration = principalDeclaration as Variable;
            Assignment assignment = principal as Assignment;
            if(declaration == null || assignment == null)
                return principal;
            InitializedVariable result = new InitializedVariable(declaration.Name);
            if(declaration.MemberTypeReference != null)
                result.SetMemberTypeReference(declaration.MemberTypeReference.Clone() as TypeReferenceExpression);
            result.Expression = assignment.Expression;
            return result;
        }
        static IElement GetAssignedReference(IElement principal) {
            Assignment assignment = principal as Assignment;
            if(assignment == null || assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
                return null;
            return assignment.LeftSide as ElementReferenceExpression;
        }
    }
    /// <summary>The for rule: the declaration moves into the for's initializers.</summary>
    public class ForProcessingRule : InitalizerProcessingRule {
        public ForProcessingRule(SourceTreeNormalizer normalizer) : base(normalizer) { }
        public override Type GetScopeType() {
            return typeof(For);
        }
        public override bool IsValidScope(IElement scope) {
            return scope is For;
        }
        protected override bool IsInitalizer(IElement scope, IElement principal) {
            return ((For)scope).Initializers.Contains(principal);
        }
    }
    /// <summary>
    /// The foreach rule: a local that only the loop assigns becomes the loop's own variable.
    /// </summary>
    public class ForEachProcessingRule : InitalizerProcessingRule {
        public ForEachProcessingRule(SourceTreeNormalizer normalizer) : base(normalizer) { }
        public override Type GetScopeType() {
            return typeof(ForEach);
        }
        public override bool IsValidScope(IElement scope) {
            return scope is ForEach;
        }
        protected override bool IsInitalizer(IElement scope, IElement principal) {
            return ((ForEach)scope).LoopVariable == principal;
        }
    }
}
