/*
 * Offers removal only when UnusedElementSearchHelper reports the element as an unused private
 * member.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	public class RemoveUnusedMemberHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement elelement) {
			return UnusedElementSearchHelper.IsUnusedPrivateMember(resolveResult, elelement);
		}
	}
}
