/*
 * Accepts an element only if it matches the given member: a member with parameters is compared by
 * full signature through the resolver, and any other member by name alone.
 */
using DevExpress.CodeRush;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.StructuralParser
{
    public class MemberSignatureFilter : ElementFilterBase
    {
        private ISourceTreeResolver _Resolver;
		private IMemberElement _Member;

        public MemberSignatureFilter(ISourceTreeResolver resolver, IMemberElement member)
        {
            _Resolver = resolver;
            _Member = member;
        }

        public override bool Apply(IElement element)
        {
			if (_Member is IWithParameters)
			{
                // An element without parameters never matches a member that has them.
                if (!(element is IWithParameters))
                    return false;
				return SignatureHelper.SignaturesMatch(_Resolver, (IWithParameters)_Member, (IWithParameters)element);
			}
            return LiteModelUtils.NamesMatch(element, _Member);
        }
    }

}
