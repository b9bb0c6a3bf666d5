/*
 * An element filter that accepts a CSS selector when its selector type is in the given list and
 * its structure meets flag requirements: having or lacking an ancestor, and having or lacking a
 * child selector. Unknown in the list acts as a wildcard type. Each flag bit adds one requirement,
 * and all set bits must hold for a listed type to match.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MoveStyleAttributesToTheme {
	public class CssSelectorFilter : ElementFilterBase {
		/// <summary>
		/// Bit values tested against the low byte of _Flags; each bit set adds one structural
		/// requirement.
		/// </summary>
		const int Int_HasAncestor = 0x002;
		const int Int_HasChild = 0x004;
		const int Int_HasNotAncestor = 0x008;
		const int Int_HasNotChild = 0x010;

		CssSelectorType[] _SelectorTypes;
		int _Flags;
		private CssSelectorFilter(CssSelectorType[] selectorTypes, int flags) : base() {
			_SelectorTypes = selectorTypes;
			_Flags = flags;
		}
		public CssSelectorFilter(CssSelectorType[] selectorTypes) : this(selectorTypes, CssSelectorFilterFlags.Dfault) { }
		public CssSelectorFilter(CssSelectorType[] selectorTypes, CssSelectorFilterFlags flags) : this(selectorTypes, (int)flags) { }

		bool NeedCheckFlag(int flag) {
			// Only the low eight bits take part; all bits of flag must be set for the requirement
			// to apply.
			return (_Flags & 0xFF & flag) == flag;
		}
		public override bool Apply(IElement element) {
			CssSelector selector = element as CssSelector;
			if (selector == null)
				return false;
			foreach (CssSelectorType selectorType in _SelectorTypes) {
				// A selector type of Unknown in the list matches any selector type.
				if (selector.SelectorType != selectorType && selectorType != CssSelectorType.Unknown)
					continue;
				if (NeedCheckFlag(Int_HasAncestor) && selector.Ancestor == null)
					continue;
				if (NeedCheckFlag(Int_HasChild) && selector.ChildSelector == null)
					continue;
				if (NeedCheckFlag(Int_HasNotAncestor) && selector.Ancestor != null)
					continue;
				if (NeedCheckFlag(Int_HasNotChild) && selector.ChildSelector != null)
					continue;
				// Reaching here means every required bit held. For example, flags 0x012 accept a
				// selector with an Ancestor and no ChildSelector.
				return true;
			}
			return false;
		}
	}
}
