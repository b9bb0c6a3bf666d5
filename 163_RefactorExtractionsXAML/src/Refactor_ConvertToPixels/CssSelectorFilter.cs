/*
 * Accepts only CssSelector elements whose type is one of the listed types, with AnyType matching
 * any type. Each structural flag that is set must also hold: whether an ancestor or child selector
 * is present or absent.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ConvertToPixels
{
	public class CssSelectorFilter : ElementFilterBase
	{
		/// <summary>
		/// Bit values tested against the low byte of the flags. Setting both HasAncestor and
		/// HasNotAncestor, or both HasChild and HasNotChild, means no selector can pass.
		/// </summary>
		private const int Int_HasAncestor = 2;
		private const int Int_HasChild = 4;
		private const int Int_HasNotAncestor = 8;
		private const int Int_HasNotChild = 16;

		CssSelectorType[] _SelectorTypes;
		int _Flags;

		private CssSelectorFilter(CssSelectorType[] selectorTypes, int flags)
		{
			_SelectorTypes = selectorTypes;
			_Flags = flags;
		}
		public CssSelectorFilter(CssSelectorType[] selectorTypes) : this(selectorTypes, CssSelectorFilterFlags.Dfault)
		{
		}
		public CssSelectorFilter(CssSelectorType[] selectorTypes, CssSelectorFilterFlags flags) : this(selectorTypes, (int)flags)
		{
		}
		private bool NeedCheckFlag(int flag)
		{
			int flags = _Flags & 0xff;
			return (flags & flag) == flag;
		}
		/// <summary>
		/// The types are tried in order, and the first matching type whose flag checks all pass
		/// returns true. Elements that are not CssSelectors are always rejected.
		/// </summary>
		public override bool Apply(IElement element)
		{
			CssSelector selector = element as CssSelector;
			if (selector == null)
				return false;
			foreach (CssSelectorType selectorType in _SelectorTypes)
				if (((selector.SelectorType == selectorType) || (selectorType == CssSelectorType.AnyType)))
				{
					if (!NeedCheckFlag(Int_HasAncestor) || selector.Ancestor != null)
						if (!NeedCheckFlag(Int_HasChild) || selector.ChildSelector != null)
							if (!NeedCheckFlag(Int_HasNotAncestor) || selector.Ancestor == null)
								if (!NeedCheckFlag(Int_HasNotChild) || selector.ChildSelector == null)
									return true;
				}
			return false;
		}
	}
}
