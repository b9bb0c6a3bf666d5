/*
 * Rewrites reference expressions inside a member into qualified forms. ExecuteForMember requests
 * one resolved scope for the member, gathers its reference expressions and passes each to
 * QualifyReference. QualifyReference tries three rewrites in a fixed order: a type reference is
 * rebuilt from its resolved type; an element reference that resolves to a type becomes a type
 * reference; a member reference with no qualifier, whose declaration lives in the reference's own
 * type, gains a "this" qualifier. Each rewrite looks the reference up in the scope's
 * reference-declaration mapping and puts the new node into the tree with
 * NormalizationUtils.ReplaceChildElement.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region QualificationNormalizationRule
	public class QualificationNormalizationRule : SinglePassMemberNormalizationRule {
		#region CreateTypeReference
		/// <summary>
		/// Builds a type reference from the resolved type and reduces it against the original
		/// reference's kind. The "as" cast yields null when the reduced element is not an
		/// ITypeReferenceExpression, and every caller treats null as "leave the reference alone".
		/// </summary>
		private ITypeReferenceExpression CreateTypeReference(IElement reference, IElement type) {
			ITypeReferenceExpression createdType = SourceModelUtils.CreateTypeReferenceExpression(type, true);
			return NormalizationUtils.ReduceToCommonType(reference, createdType) as ITypeReferenceExpression;
		}
		#endregion
		#region TryGetElementFromScope
		/// <summary>
		/// Returns true only when a mapped declaration exists. A null scope, a null element, a
		/// scope without a mapping, or an element with no mapped entry all give false with result
		/// set to null.
		/// </summary>
		bool TryGetElementFromScope(ScopeResolveResult resolvedScope, IElement element, out IElement result) {
			result = null;
			if (resolvedScope == null || element == null)
				return false;
			ReferenceDeclarationMapping refMap = resolvedScope.GetReferenceDeclarationMapping();
			if (refMap == null)
				return false;
			IElement mappedElement = refMap[element];
			if (mappedElement != null) {
				result = mappedElement;
				return true;
			}
			return false;
		}
		#endregion
		#region GetResolvedType
		/// <summary>
		/// Same lookup as GetFirstDeclaration, typed for type references; null means the type did
		/// not resolve.
		/// </summary>
		private IElement GetResolvedType(ScopeResolveResult resolvedScope, ITypeReferenceExpression typeRef) {
			IElement mappedElement;
			if (TryGetElementFromScope(resolvedScope, typeRef, out mappedElement))
				return mappedElement;
			return null;
		}
		#endregion
		#region GetFirstDeclaration
		private IElement GetFirstDeclaration(ScopeResolveResult resolvedScope, IReferenceExpression reference) {
			IElement mappedElement;
			if (TryGetElementFromScope(resolvedScope, reference, out mappedElement))
				return mappedElement;
			return null;
		}
		#endregion
		#region QualifyReference
		/// <summary>
		/// The order matters. Type references are handled first, and QualifyMemberReference rejects
		/// them anyway. An element reference that resolves to a type is turned into a type
		/// reference before it can receive a "this" qualifier; only references the first two steps
		/// decline reach the member step.
		/// </summary>
		void QualifyReference(ScopeResolveResult resolvedScope, IElement reference) {
			if (QualifyTypeReference(resolvedScope, reference))
				return;
			if (QualifyElementReference(resolvedScope, reference))
				return;
			QualifyMemberReference(resolvedScope, reference);
		}
		#endregion
		#region QualifyTypeReference
		bool QualifyTypeReference(ScopeResolveResult resolvedScope, IElement reference) {
			ITypeReferenceExpression typeRef = reference as ITypeReferenceExpression;
			if (typeRef == null)
				return false;
			IElement resolvedType = GetResolvedType(resolvedScope, typeRef);
			if (resolvedType == null)
				return false;
			// A reference that resolves to void is left as written.
			if (ElementFilters.IsVoidType(resolvedType as ITypeElement))
				return false;
			ITypeReferenceExpression newTypeRef = CreateTypeReference(reference, resolvedType);
			if (newTypeRef == null)
				return false;
			// Only the concrete TypeReferenceExpression can take name ranges, so the rebuilt node
			// keeps the source positions of the names it replaces.
			if (newTypeRef is TypeReferenceExpression)
				SetTypeReferenceNameRange((TypeReferenceExpression)newTypeRef, typeRef);
			NormalizationUtils.ReplaceChildElement(reference, newTypeRef);
			return true;
		}
		#endregion
		#region SetTypeReferenceNameRange
		/// <summary>
		/// Copies name ranges recursively. The original's FirstNameRange goes onto the new node,
		/// then the base types and the type arguments are paired and copied in the same way. A null
		/// on either side ends that branch.
		/// </summary>
		private void SetTypeReferenceNameRange(TypeReferenceExpression targetTypeRef, ITypeReferenceExpression sourceTypeRef) {
			if (targetTypeRef == null || sourceTypeRef == null)
				return;
			targetTypeRef.NameRange = sourceTypeRef.FirstNameRange;
			SetTypeReferenceNameRange(targetTypeRef.BaseType, sourceTypeRef.BaseType);
			// Type arguments are paired by position, with the index running over the source's
			// count; for List<Dictionary<K,V>> this recurses into Dictionary and then into K and
			// V.
			for (int i = 0; i < sourceTypeRef.TypeArguments.Count; i++) {
				TypeReferenceExpression targetNestedTypeRef = targetTypeRef.TypeArguments[i];
				ITypeReferenceExpression sourceNestedTypeRef = sourceTypeRef.TypeArguments[i];
				SetTypeReferenceNameRange(targetNestedTypeRef, sourceNestedTypeRef);
			}
		}
		#endregion
		#region QualifyElementReference
		bool QualifyElementReference(ScopeResolveResult resolvedScope, IElement reference) {
			IElementReferenceExpression libRef = reference as IElementReferenceExpression;
			if (libRef == null)
				return false;
			IElement resolvedElement = GetFirstDeclaration(resolvedScope, libRef);
			if (resolvedElement == null)
				return false;
			// When the declaration is not a type (a local or a field, say), false is returned so
			// QualifyMemberReference gets its turn.
			ITypeElement resolvedType = resolvedElement as ITypeElement;
			if (resolvedType == null)
				return false;
			ITypeReferenceExpression newTypeRef = CreateTypeReference(reference, resolvedType);
			if (newTypeRef == null)
				return false;
			NormalizationUtils.ReplaceChildElement(reference, newTypeRef);
			return true;
		}
		#endregion
		#region CreateThisQualifierForElementReference
		IElement CreateThisQualifierForElementReference(IReferenceExpression reference) {
			IElementReferenceExpression targetReference = reference as IElementReferenceExpression;
			if (targetReference == null)
				return null;
			// Keeps the original name and logical range and only adds a ThisReferenceExpression
			// qualifier, so foo becomes this.foo.
			QualifiedElementReference thisQualifiedRef = new QualifiedElementReference(reference.Name, NormalizationUtils.GetLogicalRange(reference));
			thisQualifiedRef.Qualifier = new ThisReferenceExpression();
			SetTypeArguments(targetReference, thisQualifiedRef);
			return thisQualifiedRef;
		}
		#endregion
		#region CreateThisQualifierForMethodReference
		/// <summary>
		/// Method counterpart of the element-reference version: Bar() becomes this.Bar(). It
		/// returns null for non-method references.
		/// </summary>
		IElement CreateThisQualifierForMethodReference(IReferenceExpression reference) {
			IMethodReferenceExpression targetReference = reference as IMethodReferenceExpression;
			if (targetReference == null)
				return null;
			MethodReferenceExpression thisQualifiedRef = new MethodReferenceExpression(reference.Name, NormalizationUtils.GetLogicalRange(reference));
			thisQualifiedRef.Qualifier = new ThisReferenceExpression();
			SetTypeArguments(targetReference, thisQualifiedRef);
			return thisQualifiedRef;
		}
		#endregion
		#region SetTypeArguments
		/// <summary>
		/// Each type argument is copied into a new TypeReferenceExpression and appended in its
		/// original order, so Foo&lt;int, string&gt; keeps &lt;int, string&gt;.
		/// </summary>
		static void SetTypeArguments(IGenericExpression sourceGenericExpression, ReferenceExpressionBase targetReference) {
			foreach (ITypeReferenceExpression typeArgument in sourceGenericExpression.TypeArguments) {
				TypeReferenceExpression createdType = SourceModelUtils.CreateTypeReferenceExpression(typeArgument);
				targetReference.AddTypeArgument(createdType);
			}
		}
		#endregion
		#region CreateThisQualifier
		/// <summary>
		/// Tries the element-reference form first, then the method form. Each result is reduced
		/// against the original's kind, and null comes back when neither form applies.
		/// </summary>
		IElement CreateThisQualifier(IReferenceExpression reference) {
			IElement typeRefElement = CreateThisQualifierForElementReference(reference);
			if (typeRefElement != null)
				return NormalizationUtils.ReduceToCommonType(reference, typeRefElement);
			typeRefElement = CreateThisQualifierForMethodReference(reference);
			if (typeRefElement != null)
				return NormalizationUtils.ReduceToCommonType(reference, typeRefElement);
			return null;
		}
		#endregion
		#region QualifyMemberReference
		/// <summary>
		/// Adds "this" only when all of these hold: the reference is not a type reference and has
		/// no existing source. Its declaration must resolve, the declaration's parent must be a
		/// type, and the reference must sit inside a type. That declaring type must compare equal
		/// to the reference's own type under the scope's resolver.
		/// </summary>
		bool QualifyMemberReference(ScopeResolveResult resolvedScope, IElement reference) {
			IReferenceExpression targetReference = reference as IReferenceExpression;
			if (targetReference == null)
				return false;
			if (targetReference is ITypeReferenceExpression)
				return false;
			IWithSource targetWithSource = targetReference as IWithSource;
			// A non-null Source means the reference is already qualified (obj.Foo), so it is left
			// unchanged.
			if (targetWithSource != null && targetWithSource.Source != null)
				return false;
			IElement resolvedElement = GetFirstDeclaration(resolvedScope, targetReference);
			if (resolvedElement == null)
				return false;
			ITypeElement resolvedParentType = resolvedElement.Parent as ITypeElement;
			if (resolvedParentType == null)
				return false;
			ITypeElement referenceParentType = reference.ParentType;
			if (referenceParentType == null)
				return false;
			// Inside class A, a call Foo() declared in A becomes this.Foo(). If the declaring type
			// compares unequal to A, nothing changes.
			bool typesAreSame = TypeComparer.TypesAreEqual(resolvedScope.Resolver, resolvedParentType, referenceParentType);
			if (typesAreSame) {
				IElement typeRefElement = CreateThisQualifier(targetReference);
				if (typeRefElement == null)
					return false;
				NormalizationUtils.ReplaceChildElement(reference, typeRefElement);
				return true;
			}
			return false;
		}
		#endregion
		/// <summary>
		/// Returns the member itself; the rewrites happen in place on its subtree.
		/// </summary>
		protected override IElement ExecuteForMember(IElement element) {
			IElementFilter filter = new ReferenceExpressionBaseFilter();
			// The scope is resolved once, before any rewrite, so its mapping is keyed on the
			// original reference nodes that the loop visits.
			ScopeResolveResult resolvedScope = Normalizer.RequestResolvedScope(element);
			IElementCollection references = ElementCollector.Collect(element, filter);
			// The loop works on a copied list because each rewrite replaces nodes in the tree it
			// was collected from.
			List<IReferenceExpression> referencesAsList = NormalizationUtils.ConvertToList<IReferenceExpression>(references);
			foreach (IReferenceExpression reference in referencesAsList) {
				QualifyReference(resolvedScope, reference);
			}
			return element;
		}
	}
	#endregion
}
