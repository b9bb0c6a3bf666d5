/*
 * Accepts only CssSelector elements whose SelectorType appears in the given list, or any type when
 * the list contains Overall. Bit flags can additionally require a selector to have, or to lack, an
 * Ancestor or a ChildSelector. Non-selector elements are always rejected.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_SplitMergeStyles2 {
  public class CssSelectorFilter : ElementFilterBase {
    CssSelectorType[] _SelectorTypes;
    int _Flags;
    const int Int_HasAncestor = 0x0002;
    const int Int_HasChild = 0x0004;
    const int Int_HasNotAncestor = 0x0008;
    const int Int_HasNotChild = 0x0010;

    CssSelectorFilter(CssSelectorType[] selectorTypes, int flags) {
      _SelectorTypes = selectorTypes;
      _Flags = flags;
    }

    public CssSelectorFilter(CssSelectorType[] selectorTypes)
      : this(selectorTypes, CssSelectorFilterFlags.Dfault) { }

    public CssSelectorFilter(CssSelectorType[] selectorTypes, CssSelectorFilterFlags flags)
      : this(selectorTypes, (int)flags) { }

    /// <summary>
    /// Only the low byte of _Flags is consulted, and all bits of flag must be set for a check to
    /// run.
    /// </summary>
    bool NeedCheckFlag(int flag) { return ((_Flags & 0x00FF) & flag) == flag; }

    public override bool Apply(IElement element) {
      CssSelector selector = element as CssSelector;

      if (selector == null) return false;

      // Each listed type is tried in turn. An entry that matches but fails an enabled flag check
      // falls through to the next entry, so the selector is rejected only when no entry passes
      // every enabled check.
      foreach (var selectorType in _SelectorTypes) 
        if ((selector.SelectorType == selectorType) || (selectorType == CssSelectorType.Overall)) { 
          if (NeedCheckFlag(Int_HasAncestor) && (selector.Ancestor == null)) continue;
          if (NeedCheckFlag(Int_HasChild) && (selector.ChildSelector == null)) continue;
          if (NeedCheckFlag(Int_HasNotAncestor) && (selector.Ancestor != null)) continue;
          if (NeedCheckFlag(Int_HasNotChild) && (selector.ChildSelector != null)) continue;
          return true;
        }
      return false;
    }
  }
}
