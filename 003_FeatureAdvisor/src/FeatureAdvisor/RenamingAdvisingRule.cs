/*
 * Suggests the Renaming refactoring when an element's old and new versions share type and start
 * positions but differ in name. A lone ElementChanged difference is compared directly. Otherwise
 * PossibleRenameDifference pairs each difference with an opposite one of the same type and
 * position whose children are equal or can be assumed similar. An added/deleted pair is then
 * checked with the added element first, and a processed list keeps each difference in at most one
 * pair.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace FeatureAdvisor {
    public class RenamingAdvisingRule : AdvisingRuleBase {
        const string STR_Renaming = "Renaming";

		bool IsValidElementType(LanguageElementType type) {
            switch(type) {
            case LanguageElementType.Namespace:
            case LanguageElementType.Type:
            case LanguageElementType.Class:
            case LanguageElementType.Struct:
            case LanguageElementType.Member:
            case LanguageElementType.Method:
            case LanguageElementType.Property:
                return true;
            default:
                return false;
            }
        }

		/// <summary>
		/// With no child differences the classes count as similar. With one or two, they count as
		/// similar only when those differences are the two classes' PrimaryAncestor elements in
		/// either pairing. With one difference the second slot is null, so one class must have a
		/// null PrimaryAncestor. Three or more differences give false.
		/// </summary>
		bool CanAssumeClassesAreSimilar(IClassElement class1, IClassElement class2, CodeDifferenceCollection childDifferences) {
            if(class1 == null || class2 == null)
                return false;
            if(childDifferences == null || childDifferences.Count == 0)
                return true;
            if(childDifferences.Count <= 2) {
				IElement firstChildElement = AdvisingHelper.GetFirstElement(childDifferences[0]);
				IElement secondChildElement = childDifferences.Count > 1 ? AdvisingHelper.GetFirstElement(childDifferences[1]) : null;
                if(class1.PrimaryAncestor == firstChildElement && class2.PrimaryAncestor == secondChildElement ||
					class1.PrimaryAncestor == secondChildElement && class2.PrimaryAncestor == firstChildElement)
                    return true;
            }
			return false;
        }
        /// <summary>
        /// Namespaces count as similar only when they have no child differences.
        /// </summary>
        bool CanAssumeNamespacesAreSimilar(INamespaceElement namespace1, INamespaceElement namespace2, CodeDifferenceCollection childDifferences) {
            if(namespace1 == null || namespace2 == null)
                return false;
            if (childDifferences == null || childDifferences.Count == 0)
                return true;
            return false;
        }

		/// <summary>
		/// Elements that are neither classes nor namespaces become null in the casts and give
		/// false.
		/// </summary>
		bool CanAssumeNodesAreSimilar(IElement element1, IElement element2, CodeDifferenceCollection childDifferences) {

			if(CanAssumeClassesAreSimilar(element1 as IClassElement, element2 as IClassElement, childDifferences))
				return true;
            if(CanAssumeNamespacesAreSimilar(element1 as INamespaceElement, element2 as INamespaceElement, childDifferences))
                return true;
            return false;
        }

		/// <summary>
		/// An added difference is paired with deleted ones, a deleted one with added ones, and any
		/// other kind with ElementChanged ones. A candidate needs the same element type, a
		/// different name and equal starts of Range and NameRange, so a difference never pairs with
		/// itself. The first candidate whose children compare equal, or whose child differences
		/// CanAssumeNodesAreSimilar accepts, is returned.
		/// </summary>
		public bool PossibleRenameDifference(CodeDifference renameDiff, CodeDifferenceCollection differences, out CodeDifference additionalDiff) {
            additionalDiff = null;
            CodeDifferenceType difference = CodeDifferenceType.ElementChanged;
			if(renameDiff.Difference == CodeDifferenceType.ElementAdded)
				difference = CodeDifferenceType.ElementDeleted;
            else if(renameDiff.Difference == CodeDifferenceType.ElementDeleted)
                difference = CodeDifferenceType.ElementAdded;
			LanguageElement diffFirstElement = AdvisingHelper.GetFirstElement(renameDiff);
            foreach(CodeDifference additionalDifference in differences) {
                if(additionalDifference.Difference == difference) {
					LanguageElement additionalDifferenceFirstElement = AdvisingHelper.GetFirstElement(additionalDifference);
                    if(diffFirstElement.ElementType == additionalDifferenceFirstElement.ElementType &&
                        diffFirstElement.Name != additionalDifferenceFirstElement.Name &&
                        diffFirstElement.Range.Start == additionalDifferenceFirstElement.Range.Start &&
                        diffFirstElement.NameRange.Start == additionalDifferenceFirstElement.NameRange.Start) {

						CodeDifferenceCollection childDifferences = null;
                        // ChildrenAreEqual fills childDifferences, which is passed on only when it
                        // returns false.
                        if(AdvisingHelper.ChildrenAreEqual(diffFirstElement, additionalDifferenceFirstElement, out childDifferences) || CanAssumeNodesAreSimilar(diffFirstElement, additionalDifferenceFirstElement, childDifferences)) {
                            additionalDiff = additionalDifference;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

		void CheckSourceRanges(LanguageElement newElement, LanguageElement deletedElement) {
            if(newElement.ElementType != deletedElement.ElementType)
                return;

            if(!IsValidElementType(newElement.ElementType))
                return;
            SourceRange newElementRange = newElement.Range;
            SourceRange deletedElementRange = deletedElement.Range;

			// Example: class Foo renamed in place to Bar keeps both start positions, so the names
			// differ while Range.Start and NameRange.Start match.
			if(newElement.Name != deletedElement.Name &&
                    newElementRange.Start == deletedElementRange.Start &&
                    newElement.NameRange.Start == deletedElement.NameRange.Start)
                AddAdvice(STR_Renaming, FeatureAdviceType.Refactoring, newElement);
		}

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            // A single ElementChanged difference holds both versions, the old one in Element and
            // the new one in NewElement.
            if(differences.Count == 1 && differences[0].Difference == CodeDifferenceType.ElementChanged) {
                CheckSourceRanges(differences[0].NewElement as LanguageElement, differences[0].Element as LanguageElement);
				return;
            }

            List<CodeDifference> proceeded = new List<CodeDifference>();
            foreach(CodeDifference difference in differences) {
                if(proceeded.Contains(difference))
                    continue;
				proceeded.Add(difference);
                CodeDifference additionalDifference;
                if(!PossibleRenameDifference(difference, differences, out additionalDifference))
                    continue;
                // A partner already used in an earlier pair is skipped, so no pair is checked
                // twice.
                if(proceeded.Contains(additionalDifference))
                    continue;
                // The added element is always passed first. A pair of two ElementChanged
                // differences matches neither branch, but its partner is still marked as
                // processed.
                if(difference.Difference == CodeDifferenceType.ElementAdded && additionalDifference.Difference == CodeDifferenceType.ElementDeleted)
                    CheckSourceRanges(AdvisingHelper.GetFirstElement(difference), AdvisingHelper.GetFirstElement(additionalDifference));
                else if(additionalDifference.Difference == CodeDifferenceType.ElementAdded && difference.Difference == CodeDifferenceType.ElementDeleted)
                    CheckSourceRanges(AdvisingHelper.GetFirstElement(additionalDifference), AdvisingHelper.GetFirstElement(difference));
                proceeded.Add(additionalDifference);
            }
        }

        public override bool Break {
            get {
                return true;
            }
        }
    }
}
