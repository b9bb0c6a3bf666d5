/*
 * Helpers that recognize reordered arguments and moved members and add the matching refactoring
 * advice. Each adds advice only when AdvisingHelper.GetContentProvider returns a provider for the
 * refactoring's name, and returns true once it has added advice.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
    public class ReorderNodesAdvisingRule : AdvisingRuleBase {
        /// <summary>
        /// These names serve both as advice names and as keys for the provider lookups.
        /// </summary>
        const string STR_ReorderParameters = "Reorder Parameters";
		const string STR_PullMemberUp = "Pull Member Up";
        const string STR_PushMemberDown = "Push Member Down";

		bool CheckForReorderParameters(CodeDifference diff) {
            if(diff.Element.ElementType == LanguageElementType.Argument && diff.NewElement.ElementType == LanguageElementType.Argument &&
                AdvisingHelper.GetContentProvider(STR_ReorderParameters) != null) {
                    AddAdvice(STR_ReorderParameters, FeatureAdviceType.Refactoring, diff.NewElement);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns -1 for an element without a parent or without parent children; otherwise returns
        /// its IndexOf position among its parent's children.
        /// </summary>
        int GetElementIndex(IElement element) {
            if(element == null || element.Parent == null)
                return -1;
			IElementCollection parentChildren = element.Parent.Children;
            if(parentChildren == null)
                return -1;
            return parentChildren.IndexOf(element);
        }
		/// <summary>
		/// Both versions must be members with valid indexes. A larger new index picks Pull Member
		/// Up, a smaller one picks Push Member Down, and an equal index gives false. Example: old
		/// index 2 and new index 4 picks Pull Member Up.
		/// </summary>
		bool CheckForMoveMembers(CodeDifference diff) {
            if((diff.Element is Member) && (diff.NewElement is Member)) {
                int oldIndex = GetElementIndex(diff.Element);
                int newIndex = GetElementIndex(diff.NewElement);
                if(oldIndex < 0 || newIndex < 0)
                    return false;
                if(oldIndex < newIndex && AdvisingHelper.GetContentProvider(STR_PullMemberUp) != null) {
                    AddAdvice(STR_PullMemberUp, FeatureAdviceType.Refactoring, diff.NewElement);
                    return true;
                }
                else if(oldIndex > newIndex && AdvisingHelper.GetContentProvider(STR_PushMemberDown) != null) {
                    AddAdvice(STR_PushMemberDown, FeatureAdviceType.Refactoring, diff.NewElement);
                    return true;
                }
            }
            return false;
        }
        public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            foreach(CodeDifference diff in differences) {
			}
		}
	}
}
