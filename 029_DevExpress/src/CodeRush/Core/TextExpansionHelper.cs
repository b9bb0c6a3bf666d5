using EnvDTE;
namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default is 0 in both enums declared here.
  /// </summary>
  public enum PostEmbeddingCaretPosition {
    Default,
    Start, 
    End
  }

  public enum PostEmbeddingSelectionAdjustment {
		Extend,
		Clear,
		Leave
	}
}
