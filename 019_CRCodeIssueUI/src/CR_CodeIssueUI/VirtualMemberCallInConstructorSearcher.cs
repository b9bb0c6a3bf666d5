/*
 * Warns on instance constructors of non-sealed, non-static types that use a virtual member of
 * their own type through an unqualified or this-qualified reference. CheckCodeIssues resolves the
 * scope and registers that result with DependencyResolver. GetIssueElements then walks every
 * method in the scope and passes each eligible constructor to HasVirtualMemberCalls. That method
 * gets the members the constructor references from DependencyResolver and checks them against the
 * resolve result's mapping from declarations to references. It skips properties whose only uses
 * are as assignment targets and whose setter is private.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_CodeIssueUI
{
    public class VirtualMemberCallInConstructorSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Returns an empty collection for a null scope; each constructor is added at most once,
        /// however many virtual members it uses.
        /// </summary>
        private IElementCollection GetIssueElements(IElement scope, ScopeResolveResult resolveResult)
        {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;

            foreach (IElement element in scope.GetElementEnumerator(new ElementTypeFilter(LanguageElementType.Method)))
            {
                IMethodElement method = element as IMethodElement;
                if (method == null || !method.IsConstructor || method.IsStatic)
                    continue;

                ITypeElement parentType = method.ParentType;
                // Sealed and static types are skipped and are never reported here.
                if (parentType != null && (parentType.IsSealed || parentType.IsStatic))
                    continue;

                if (HasVirtualMemberCalls(method, resolveResult))
                    result.Add(method);
            }
            return result;
        }

        /// <summary>
        /// Looks up every reference to the member in the mapping and keeps only those inside this
        /// constructor, so uses of the same member in other methods do not count.
        /// </summary>
        private bool HaveThisQualifiedReferences(IMemberElement declaration, IMethodElement method, DeclarationReferencesMapping mapping)
        {
            if (declaration == null || mapping == null)
                return false;

            IElementCollection refs = mapping[declaration];
            if (refs == null)
                return false;

            // Any one reference inside the method with no source, or with a "this" source, is
            // enough to report the member.
            foreach (IReferenceExpression refExp in refs)
            {
                if (refExp != null && IsInside(refExp, method))
                {
                    IWithSource withSource = refExp;
                    if (withSource.Source == null || withSource.Source.ElementType == LanguageElementType.ThisReferenceExpression)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks up the parent chain from element, so a reference nested at any depth inside the
        /// constructor is found; an element counts as inside itself.
        /// </summary>
        private static bool IsInside(IElement element, IElement container)
        {
            for (IElement current = element; current != null; current = current.Parent)
            {
                if (current == container)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a property with a private setter whose every non-null reference is
        /// the left side of an assignment, as in Name = value. A single read such as var n = Name
        /// makes it false, and so does a property without a setter.
        /// </summary>
        private bool OnlyPrivatePropertySetReferences(IMemberElement declaration, DeclarationReferencesMapping mapping)
        {
            if (declaration == null || mapping == null)
                return false;

            IPropertyElement propertyDeclaration = declaration as IPropertyElement;
            if (propertyDeclaration == null || propertyDeclaration.SetMethod == null || propertyDeclaration.SetMethod.Visibility != MemberVisibility.Private)
                return false;

            IElementCollection refs = mapping[declaration];
            if (refs == null)
                return false;

            foreach (IReferenceExpression refExp in refs)
            {
                if (refExp != null)
                {
                    IAssignmentStatement lefAssignment = refExp.GetParentStatementOrVariable() as IAssignmentStatement;
                    if (lefAssignment == null)
                        return false;

                    if (lefAssignment.LeftSide != refExp)
                        return false;
                }
            }
            return true;
        }

        private bool HasVirtualMemberCalls(IMethodElement method, ScopeResolveResult resolveResult)
        {
            if (resolveResult == null)
                return false;

            DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
            if (mapping == null)
                return false;

            List<string> notFoundedDeclarations = new List<string>();
            NodeList declarations = DependencyResolver.GetReferencedMembers(method, out notFoundedDeclarations);

            foreach (IElement element in declarations)
            {
                IMemberElement declaration = element as IMemberElement;
                if (declaration != null && !OnlyPrivatePropertySetReferences(declaration, mapping))
                {
                    // The declaration must be virtual and belong to the constructor's type,
                    // compared after mapping that type through its snapshot structure. It must
                    // also be used inside this constructor with no qualifier or through this.
                    if (declaration.IsVirtual && LiteModelUtils.FindElementInSnapshotStructure(method.ParentType) == declaration.ParentType && HaveThisQualifiedReferences(declaration, method, mapping))
                        return true;
                }
            }

            return false;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            ScopeResolveResult resolveResult = ea.ResolveScope();
            // The resolve result is registered before any constructor is examined, so the
            // GetReferencedMembers calls in HasVirtualMemberCalls come after it.
            DependencyResolver.AddResolveScopeResult(ea.Scope, resolveResult);

            foreach (IElement issueElement in GetIssueElements(ea.Scope, resolveResult))
            {
                if (!ea.IsSuppressed(issueElement))
                    ea.AddWarning(issueElement.FirstNameRange, "Virtual call in constructor");
            }
        }
    }
}
