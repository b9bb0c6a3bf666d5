/*
 * Flags an override whose matching base member is sealed. FindBaseMember(member) starts at the
 * member's parent type and climbs through the base types the resolver reports, searching each one
 * for a member with the same signature. A dictionary of checked types is passed down the recursion
 * so that no type is searched twice.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OverrideMemberCannotInheritSealedMemberSearcher : BaseOverrideMembersCodeIssueSearcher {
		IElement FindBaseMemberInType(ISourceTreeResolver resolver, ITypeElement type, IMemberElement member) {
			if(resolver == null || type == null || member == null)
				return null;
			// Candidates share the member's signature part and are compared with the case rule of
			// the member's language; the resolver then picks the one that matches.
			IElementCollection baseMembers = LiteModelUtils.FindMembers(type, LiteModelUtils.GetSignaturePart(member), ParserServices.IsCaseSensitiveLanguage(member), true);
			return resolver.FindMatchingMember(baseMembers, member);
		}
		IElement FindBaseMember(ISourceTreeResolver resolver, ITypeElement type, IMemberElement member) {
			return FindBaseMember(resolver, new Dictionary<ITypeElement, ITypeElement>(), type, member);
		}
		IElement FindBaseMember(ISourceTreeResolver resolver, Dictionary<ITypeElement, ITypeElement> checkedTypes, ITypeElement type, IMemberElement member) {
			if(resolver == null || type == null || member == null)
				return null;
			ITypeElement[] baseTypes = resolver.ResolveBaseTypes(type);
			if(baseTypes == null || baseTypes.Length == 0)
				return null;
			foreach(ITypeElement baseType in baseTypes) {
				// Null types and types already searched are skipped, which also stops cyclic bases
				// from looping.
				if(baseType == null || checkedTypes.ContainsKey(baseType))
					continue;
				IElement result = FindBaseMemberInType(resolver, baseType, member);
				if(result != null)
					return result;
				checkedTypes.Add(baseType, baseType);
			}
			foreach(ITypeElement baseType in baseTypes) {
				// The loop returns on its first pass, so only the first base type is descended
				// into; with bases A and B, only the bases of A are searched next.
				return FindBaseMember(resolver, checkedTypes, baseType, member);
			}
			return null;
		}
		IMemberElement FindBaseMember(IMemberElement member) {
			if(member == null)
				return null;
			ITypeElement parentType = member.ParentType;
			if(parentType == null)
				return null;
			return FindBaseMember(ParserServices.SourceTreeResolver, parentType, member) as IMemberElement;
		}
		protected override bool MemberHasIssue(IMemberElement member) {
			IMemberElement baseMember = FindBaseMember(member);
			if(baseMember == null)
				return false;
			return baseMember.IsSealed;
		}
		protected override string IssueMessage {
			get { return "Cannot override inherited sealed member"; }
		}
	}
}
