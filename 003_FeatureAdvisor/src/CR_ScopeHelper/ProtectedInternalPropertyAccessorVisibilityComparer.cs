using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ScopeHelper
{
  /// <summary>
  /// Orders the visibilities an accessor of a protected internal property can cycle through from the
  /// most restricted to the widest: private, protected, internal, protected internal.
  /// </summary>
  public class ProtectedInternalPropertyAccessorVisibilityComparer : IComparer<MemberVisibility>
  {
    static int Rank(MemberVisibility visibility)
    {
      switch (visibility)
      {
        case MemberVisibility.Private: return 0;
        case MemberVisibility.Protected: return 1;
        case MemberVisibility.Internal: return 2;
        case MemberVisibility.ProtectedInternal: return 3;
        default: return 4 + (int)visibility;
      }
    }
    public int Compare(MemberVisibility x, MemberVisibility y)
    {
      return Rank(x).CompareTo(Rank(y));
    }
  }
}
