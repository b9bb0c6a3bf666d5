using System.Collections;

namespace SolnoLia {
  internal delegate bool NodesCheck(IList nodes, int startIndex, int endIndex);
  /// <summary>
  /// Order matters if stored as a number; Incremental is the first value.
  /// </summary>
  public enum ParsingMode{
    Incremental, Full, None,
    /// <summary>The same as Incremental: the engine decides when and how much to parse.</summary>
    Automatic = Incremental
  };
}
