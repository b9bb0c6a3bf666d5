/*
 * Compares two element trees and reports the changes as a CodeDifferenceCollection.
 * FindCodeDifferences compares one pair with CompareElements. It turns name, element-type and
 * signature changes into a deleted-plus-new pair, and body changes into a MemberContent entry. For
 * types and namespaces it then matches the children with CompareNodes and recurses on each matched
 * pair, reporting unmatched children as deleted or new. Signature checks cover visibility, type
 * name, parameter types and type-parameter constraints; body checks compare child element types
 * and names recursively.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public class SourceTreeComparer
	{
		/// <summary>
		/// Signature and visibility are compared only when both sides are members.
		/// </summary>
		private bool ShouldCheckForSignatureOrVisibilityChanges(IElement firstElement, IElement secondElement)
		{
			return firstElement is IMemberElement && secondElement is IMemberElement;
		}

		/// <summary>
		/// True only when both sides are members and their Visibility values differ; a non-member
		/// on either side counts as unchanged.
		/// </summary>
		private bool VisibilityHasChanged(IElement firstElement, IElement secondElement)
		{
			IMemberElement firstMember = firstElement as IMemberElement;
			IMemberElement secondMember = secondElement as IMemberElement;
			if (firstMember == null || secondMember == null)
				return false;
			if (firstMember.Visibility == secondMember.Visibility)
				return false;
			return true;
		}

		/// <summary>
		/// Compares only the Name of each Type. Two null types match, a single null type is a
		/// change, and an element without IHasType on either side counts as unchanged.
		/// </summary>
		private bool TypeHasChanged(IElement firstElement, IElement secondElement)
		{
			IHasType firstHasType = firstElement as IHasType;
            IHasType secondHasType = secondElement as IHasType;
			if (firstHasType == null || secondHasType == null)
				return false;
			if (firstHasType.Type == null && secondHasType.Type == null)
				return false;
			if (firstHasType.Type == null || secondHasType.Type == null)
				return true;
			return firstHasType.Type.Name != secondHasType.Type.Name;
		}

		/// <summary>
		/// A missing constraint on either side counts as a change; otherwise only the element kind
		/// is compared, and constraint names are ignored.
		/// </summary>
		private bool ConstraintHasChanged(ITypeParameterConstraint oldElement, ITypeParameterConstraint newElement)
		{
			if (oldElement == null || newElement == null)
				return true;
			if (oldElement.ElementType != newElement.ElementType)
				return true;
			return false;
		}

		/// <summary>
		/// Treats a null constraint list and an empty one alike, then compares constraints position
		/// by position, so the same constraints in another order count as changed.
		/// </summary>
		private bool TypeParameterHasChanged(IElement firstElement, IElement secondElement)
		{
			ITypeParameter firstParameter = firstElement as ITypeParameter;
			ITypeParameter secondParameter = secondElement as ITypeParameter;
			if (firstParameter == null && secondParameter == null)
				return false;
			bool firstHasConstraints = firstParameter.Constraints != null && firstParameter.Constraints.Count > 0;
			bool secondHasConstraints = secondParameter.Constraints != null && secondParameter.Constraints.Count > 0;
			if(firstHasConstraints != secondHasConstraints)
				return true;
			if (!firstHasConstraints && !secondHasConstraints)
				return false;
			if (firstParameter.Constraints.Count != secondParameter.Constraints.Count)
				return true;
			for (int ind = firstParameter.Constraints.Count, index = 0; index < ind; index++)
				if (ConstraintHasChanged(firstParameter.Constraints[index], secondParameter.Constraints[index]))
					return true;
			return false;
		}

		/// <summary>
		/// Compares parameters by count and then by type at each position through TypeHasChanged;
		/// parameter names are not compared, so renaming a parameter is not a signature change.
		/// </summary>
		private bool ParametersHasChanged(IElement firstElement, IElement secondElement)
		{
			IWithParameters firstHasParameters = firstElement as IWithParameters;
			IWithParameters secondHasParameters = secondElement as IWithParameters;
			if (firstHasParameters == null || secondHasParameters == null)
				return false;
			if (firstHasParameters.Parameters == null && secondHasParameters.Parameters == null)
				return false;
			if (firstHasParameters.Parameters == null || secondHasParameters.Parameters == null)
				return true;
			if (firstHasParameters.Parameters.Count != secondHasParameters.Parameters.Count)
				return true;
			for (int ind = 0; ind < firstHasParameters.Parameters.Count; ind++)
				if (TypeHasChanged(firstHasParameters.Parameters[ind], secondHasParameters.Parameters[ind]))
					return true;
			return false;
		}

		/// <summary>
		/// Applies the same null and count rules as ParametersHasChanged to type parameters,
		/// comparing each pair by its constraints.
		/// </summary>
		private bool TypeParametersHasChanged(IElement firstElement, IElement secondElement)
		{
			IGenericElement firstGeneric = firstElement as IGenericElement;
            IGenericElement secondGeneric = secondElement as IGenericElement;
			if (firstGeneric == null || secondGeneric == null)
				return false;
			if (firstGeneric.TypeParameters == null && secondGeneric.TypeParameters == null)
				return false;
			if (firstGeneric.TypeParameters == null || secondGeneric.TypeParameters == null)
				return true;
			if (firstGeneric.TypeParameters.Count != secondGeneric.TypeParameters.Count)
				return true;
			for (int ind = 0; ind < firstGeneric.TypeParameters.Count; ind++)
				if (TypeParameterHasChanged(firstGeneric.TypeParameters[ind], secondGeneric.TypeParameters[ind]))
					return true;
			return false;
		}
		/// <summary>
		/// Collapses all four checks into at most one SignatureChanged entry; the || chain stops at
		/// the first check that finds a change.
		/// </summary>
		private CodeDifferenceCollection GetSignatureOrVisibilityDifferences(IElement firstElement, IElement secondElement)
		{
			CodeDifferenceCollection differences = new CodeDifferenceCollection();
			// First: check visibility.
			// Next: check return type.
			// Next: check parameters.
			// Next: check type parameters.
			if (VisibilityHasChanged(firstElement, secondElement) ||
				TypeHasChanged(firstElement, secondElement) ||
				ParametersHasChanged(firstElement, secondElement) ||
				TypeParametersHasChanged(firstElement, secondElement))
			    differences.Add(new CodeDifference(CodeDifferenceType.SignatureChanged));

			return differences;
		}

		/// <summary>
		/// Body contents are examined only when both elements are methods.
		/// </summary>
		private bool ShouldCheckMemberContent(IElement firstElement, IElement secondElement)
		{
			if(firstElement.ElementType != secondElement.ElementType)
				return false;
			if(firstElement.ElementType == LanguageElementType.Method)
				return true;
			return false;
		}

		/// <summary>
		/// Walks both lists together by index, so the second list must have at least as many items
		/// as the first; ContentDiffers checks that the counts are equal before calling. Any
		/// differing type, name or nested content makes the lists differ.
		/// </summary>
		private bool NodesDiffers(NodeList firstNodes, NodeList secondNodes)
		{
			for(int ind = 0;ind < firstNodes.Count;ind++)
			{
				IElement firstElement = firstNodes[ind] as IElement;
				IElement secondElement = secondNodes[ind] as IElement;
				if(firstElement.ElementType != secondElement.ElementType ||
					firstElement.Name != secondElement.Name || 
					ContentDiffers(firstElement, secondElement))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Recursive body comparison: null child lists on both sides match, while a null list on
		/// one side or a count mismatch differs. Otherwise NodesDiffers compares the children
		/// position by position.
		/// </summary>
		private bool ContentDiffers(IElement firstElement, IElement secondElement)
		{
			IElementCollection firstChildren = firstElement.Children;
			IElementCollection secondChildren = secondElement.Children;
			if(firstChildren == null && secondChildren == null)
				return false;
			if(firstChildren == null || secondChildren == null)
				return true;
			if(firstChildren.Count != secondChildren.Count)
				return true;
			if(NodesDiffers(firstChildren, secondChildren))
				return true;
			return false;
		}

		/// <summary>
		/// Produces the raw differences for one pair: ElementType, or signature changes when the
		/// types match and both are members, then Name. MemberContent is tested only when nothing
		/// else differs, so a renamed method does not also report its body.
		/// </summary>
		protected CodeDifferenceCollection CompareElements(IElement firstElement, IElement secondElement)
		{
            CodeDifferenceCollection differences = new CodeDifferenceCollection();
			// First, check element types.
			if (firstElement.ElementType != secondElement.ElementType)
			{
				differences.Add(new CodeDifference(CodeDifferenceType.ElementType));
			}
			else if (ShouldCheckForSignatureOrVisibilityChanges(firstElement, secondElement))
			{
				// Next, check "significant" parts of signature (so we can count this one element as both deleted and added).
				differences.AddRange(GetSignatureOrVisibilityDifferences(firstElement, secondElement));
			}
			// Then, check names.
			if (firstElement.Name != secondElement.Name)
			{
				differences.Add(new CodeDifference(CodeDifferenceType.Name));
			}
			if (differences.Count == 0 &&
				ShouldCheckMemberContent(firstElement, secondElement) &&
				ContentDiffers(firstElement, secondElement))
			{
				differences.Add(new CodeDifference(CodeDifferenceType.MemberContent));
			}
			// Done
			return differences;
		}

		/// <summary>
		/// A pair is acceptable when the differences contain neither a Name nor an ElementType
		/// entry, so SignatureChanged or MemberContent alone still lets two elements pair up.
		/// </summary>
		private bool DifferencesAreAcceptable(CodeDifferenceCollection differences)
		{
			for(int ind = 0; ind < differences.Count; ind++)
			{
				CodeDifference diff = differences[ind];
				if(diff.Difference == CodeDifferenceType.Name || diff.Difference == CodeDifferenceType.ElementType)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first candidate whose differences are acceptable, or null. Example: a public
		/// method Foo compared against [Bar, private Foo] rejects Bar for its Name difference. The
		/// private Foo gives only SignatureChanged, so it is chosen and is later reported as a
		/// deleted and a new element.
		/// </summary>
		private IElement FindAppropriatePair(IElement currentNode, NodeList secondNodes)
		{
			IElement result = null;
			CodeDifferenceCollection lastDifferences = null;
			for (int ind = 0; ind < secondNodes.Count; ind++)
			{
				IElement secondElement = secondNodes[ind] as IElement;
				lastDifferences = CompareElements(currentNode, secondElement);
				// Handle the following special cases: 
				//      1. If no changes found - declare this pair as appropriate.
				//      2. If changes are in signature only - declare this pair as appropriate (treat both methods as deleted and inserted).
				//      3. We should not look for a pair for elements has changed type - declare this pair as appropriate
				//          (treat old element as deleted and new as inserted).
				if (lastDifferences.Count == 0 ||
					DifferencesAreAcceptable(lastDifferences))
				{
					result = secondElement;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Marks each leftover first-side element as DeletedElement; GetInsertedNodes does the same
		/// with NewElement for leftover second-side elements.
		/// </summary>
		private CodeDifferenceCollection GetDeletedNodes(NodeList nodeList)
		{
            CodeDifferenceCollection result = new CodeDifferenceCollection();
			for (int ind = 0; ind < nodeList.Count; ind++)
				result.Add(new CodeDifference(CodeDifferenceType.DeletedElement, nodeList[ind] as IElement));
			return result;
		}

		private CodeDifferenceCollection GetInsertedNodes(NodeList nodeList)
		{
            CodeDifferenceCollection result = new CodeDifferenceCollection();
			for (int ind = 0; ind < nodeList.Count; ind++)
				result.Add(new CodeDifference(CodeDifferenceType.NewElement, nodeList[ind] as IElement));
			return result;
		}

		/// <summary>
		/// Pairs greedily, in the order of the first list: each matched second element is removed
		/// from the pool so it cannot pair twice. Matched pairs recurse through
		/// FindCodeDifferences. Unmatched first elements become DeletedElement entries and
		/// leftovers in the second list become NewElement entries.
		/// </summary>
		protected virtual CodeDifferenceCollection CompareNodes(NodeList firstElementNodes, NodeList secondElementNodes)
		{
            CodeDifferenceCollection result = new CodeDifferenceCollection();
			NodeList unpairedFirstElementNodes = new NodeList();
			NodeList unpairedSecondElementNodes = new NodeList();
			unpairedSecondElementNodes.AddRange(secondElementNodes);
			for (int ind = 0; ind < firstElementNodes.Count; ind++)
			{
				IElement firstElement = firstElementNodes[ind] as IElement;
				IElement secondElement = FindAppropriatePair(firstElement, unpairedSecondElementNodes);
				if (secondElement != null)
				{
					result.AddRange(FindCodeDifferences(firstElement, secondElement));
					unpairedSecondElementNodes.Remove(secondElement);
				}
				else
					unpairedFirstElementNodes.Add(firstElement);
			}
			// Declare all remaining first elements as deleted.
			result.AddRange(GetDeletedNodes(unpairedFirstElementNodes));
			// Declare all remaining second elements as inserted.
			result.AddRange(GetInsertedNodes(unpairedSecondElementNodes));
			return result;
		}

		/// <summary>
		/// Children are compared only for containers: both sides must have the same element type,
		/// and the second must be a type declaration or a namespace. Method bodies are not
		/// descended into here; the MemberContent check covers them.
		/// </summary>
		protected virtual bool ShouldCheckNodes(IElement firstElement, IElement secondElement)
		{
			if(firstElement.ElementType != secondElement.ElementType)
				return false;
			if (secondElement is ITypeElement ||
				secondElement.ElementType == LanguageElementType.Namespace ||
				secondElement is INamespaceElement)
				return true;
			return false;
		}

		/// <summary>
		/// Returns null rather than an empty collection when there are no raw differences, and
		/// FindCodeDifferences checks for that. Any Name, ElementType or SignatureChanged entry
		/// takes precedence over MemberContent and yields a DeletedElement for the first element
		/// plus a NewElement for the second.
		/// </summary>
		private CodeDifferenceCollection ConvertDifferences(CodeDifferenceCollection rootDifferences, IElement firstElement, IElement secondElement)
		{
			if(rootDifferences.Count == 0)
				return null;
			bool hasSignatureOrTypeChange	= false;
			bool hasMemberContentChanges	= false;
			for (int ind = 0; ind < rootDifferences.Count; ind++)
			{
				CodeDifference diff = rootDifferences[ind];
				if(diff.Difference == CodeDifferenceType.Name || 
					diff.Difference == CodeDifferenceType.ElementType ||
					diff.Difference == CodeDifferenceType.SignatureChanged)
					hasSignatureOrTypeChange = true;
				if(diff.Difference == CodeDifferenceType.MemberContent)
					hasMemberContentChanges = true;
			}
            CodeDifferenceCollection result = new CodeDifferenceCollection();
			if(hasSignatureOrTypeChange)
			{
				result.Add(new CodeDifference(CodeDifferenceType.DeletedElement, firstElement));
				result.Add(new CodeDifference(CodeDifferenceType.NewElement, secondElement));
				return result;
			}
			if(hasMemberContentChanges)
				result.Add(new CodeDifference(CodeDifferenceType.MemberContent, firstElement, secondElement));
			return result;
		}

		/// <summary>
		/// Element-level results come before child results in the returned collection.
		/// </summary>
		public CodeDifferenceCollection FindCodeDifferences(IElement firstElement, IElement secondElement)
		{
            CodeDifferenceCollection result = new CodeDifferenceCollection();

			CodeDifferenceCollection elementCollection = CompareElements(firstElement, secondElement);
			elementCollection = ConvertDifferences(elementCollection, firstElement, secondElement);
            CodeDifferenceCollection childCollection = null;
			if (ShouldCheckNodes(firstElement, secondElement))
				childCollection = CompareNodes(firstElement.Children, secondElement.Children);
			if (elementCollection != null)
				result.AddRange(elementCollection);
			if (childCollection != null && childCollection.Count > 0)
				result.AddRange(childCollection);
			return result;
		}

		/// <summary>
		/// Compares two sibling lists directly, without comparing any parent element.
		/// </summary>
		public CodeDifferenceCollection FindCodeDifferences(NodeList firstElementNodes, NodeList secondElementNodes)
		{
            CodeDifferenceCollection result = CompareNodes(firstElementNodes, secondElementNodes);
			return result;
		}
	}
}
