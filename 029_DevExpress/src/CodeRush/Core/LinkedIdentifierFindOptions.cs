using System;

namespace DevExpress.CodeRush.Core {
  [Flags]
  public enum LinkedIdentifierFindOptions {
    /// <summary>
    /// None is 0, which makes this the default option.
    /// </summary>
    None = 0,
    IncludeIntersecting = 1,
    // The names the linked-identifier engine (116) gives the same options.
    IncludeBoundaries = IncludeIntersecting, IntersectSelection = IncludeIntersecting,
    /// <summary>Only the links a range wholly contains (no option set).</summary>
    MustContainEntireLink = None,
    /// <summary>Leaves out the links of multi-document containers.</summary>
    IgnoreMultiDocumentLids = 2,
    /// <summary>Only the links of the lists now active (those at the caret).</summary>
    ActiveOnly = 4,
    // The names the later linked-identifier engine (115) gives the same options.
    Default = None, Intersects = IncludeIntersecting, TreatIntersectionAsInside = IncludeIntersecting, AllowContactRange = IncludeIntersecting,
    /// <summary>Only the links a range wholly contains, as None (115 asks so for the links an insertion at their start pushes).</summary>
    ExclusiveAtStart = 8,
  }
}
