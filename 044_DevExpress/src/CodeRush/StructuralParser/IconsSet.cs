namespace DevExpress.CodeRush.StructuralParser {
  /// <summary>
  /// The values are explicit, so each icon set keeps its numeric code if members are added or
  /// reordered.
  /// </summary>
  public enum IconsSet {
    Color = 0,
    Metropolis = 1,
    /// <summary>The set used when none is chosen.</summary>
    Default = Color
  }
}
