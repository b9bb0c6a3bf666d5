/*
 * Immutable holder pairing a parsed structural element with a member-type label and a name, all
 * fixed at construction, exposed read-only and never checked for null.
 */
#region Using Directives

using DevExpress.CodeRush.StructuralParser;

#endregion

namespace CR_ForEach {
  public class ForEachNode {
    string _MemberType;
    private IElement _Node;
    string _Name = string.Empty;

    public ForEachNode(string memberType, string name, IElement node) {
      _MemberType = memberType;
      _Name = name;
      _Node = node;
    }

    public IElement Node {
      get { return _Node; }
    }

    public string MemberType {
      get { return _MemberType; }
    }

    public string Name {
      get { return _Name; }
    }
  }
}
