/*
 * Base for rules that work one member at a time. Execute runs ExecuteForMember on the enclosing
 * method, property or event when the element sits inside one, and returns that call's result.
 * Otherwise it collects the methods, properties, events and fields beneath the element, runs
 * ExecuteForMember on each, and returns the element itself. After each member, AssertLocalsParent
 * requests that member's variables cache.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class SinglePassMemberNormalizationRule : NormalizationRule {
		#region ExecuteForMember
		/// <summary>
		/// Default does nothing and returns null, which Execute passes back in the enclosing-member
		/// case; subclasses override it.
		/// </summary>
		protected virtual IElement ExecuteForMember(IElement element) {
			return null;
		}
		#endregion
		#region GetElementsToNormalize
		List<IElement> GetElementsToNormalize(IElement element) {
			List<IElement> result = new List<IElement>();
			if (element == null)
				return result;
			PredicateElementFilter filter = new PredicateElementFilter(
				delegate(IElement e) {
					return ElementFilters.IsMethod(e) || ElementFilters.IsProperty(e) || ElementFilters.IsEvent(e) || ElementFilters.IsField(e);
				} );
			IElementCollection targetElements = ElementCollector.Collect(element, filter);
			result.AddRange(targetElements);
			return result;
		}
		#endregion
		#region AssertLocalsParent
		void AssertLocalsParent(IElement member) {
			VariablesCache cache = Normalizer.RequestVariablesCache(member);
			AssertLocalsParent(cache);
		}
		void AssertLocalsParent(VariablesCache cache) {
		}
		#endregion
		#region Execute
		public override IElement Execute(IElement element) {
			// An element inside a member is handled through its whole enclosing member, not just
			// the element itself.
			IElement parentMember = element.ParentMethodOrPropertyOrEvent;
			if (parentMember != null) { 
				IElement result = ExecuteForMember(parentMember);
				AssertLocalsParent(parentMember);
				return result;
			}
			// Here the results of ExecuteForMember are discarded; each member is changed in place.
			List<IElement> elementsToNormalize = GetElementsToNormalize(element);
			foreach (IElement member in elementsToNormalize) {
				ExecuteForMember(member);
				AssertLocalsParent(member);
			}
			return element;
		}
		#endregion
	}
}
