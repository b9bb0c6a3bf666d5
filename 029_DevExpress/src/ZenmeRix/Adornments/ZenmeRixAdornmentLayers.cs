/*
 * Names of the layers where adornments are drawn, each prefixed CR_: editor background, editor,
 * outlining, editor foreground and intra-text layers, the four margins, and the bottom-right
 * corner.
 */
namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// Identifies the layers where CodeRush draws its adornments.
  /// </summary>
  public static class ZenmeRixAdornmentLayers {
    public const string EditorBackground = "CR_EditorBackground";
    public const string Editor = "CR_Editor";
    public const string Outlining = "CR_Outlining";
    public const string EditorForeground = "CR_EditorForeground";
    public const string LeftMargin = "CR_LeftMargin";
    public const string RightMargin = "CR_RightMargin";
    public const string BottomMargin = "CR_BottomMargin";
    public const string TopMargin = "CR_TopMargin";
    public const string EditorIntraText = "CR_EditorIntraText";
    public const string RightBottomCorner = "CR_RightBottomCorner";
  }
}
