using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum LinkedIdentifierListOptions{
    /// <summary>
    /// None is 0, which makes this the default option.
    /// </summary>
    None=0,
    AllowsOne=1,
    /// <summary>The list may keep a single link (the linked-identifier engine's name).</summary>
    CanHaveASingleIdentifier = AllowsOne,
    /// <summary>The list of a file of a multi-document container, whose links propagate into the others.</summary>
    Propagating=2,
    /// <summary>Set by introduce local while it adds the links of the replaced expressions.</summary>
    AutoDismissAll=4,
    // The names the later linked-identifier engine (115) gives the same options.
    Default=None, AllowOne=AllowsOne,
    /// <summary>The list of a file of a multi-document container may hold the same range more than once.</summary>
    AllowDuplicates=8,
    // reorder parameters: a list whose first reference is its main one, the same list without constraints, and one whose
    // ranges snap to the identifiers they cover (the engine, 115, reads neither flag)
    NoConstraints=None, FirstReferenceIsMainReference=16, SnapExtents=32
  }
}
