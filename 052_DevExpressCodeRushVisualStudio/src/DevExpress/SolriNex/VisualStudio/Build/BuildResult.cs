namespace DevExpress.SolriNex.VisualStudio.Build
{
  /// <summary>
  /// Provides information about the results of a build operation.
  /// </summary>
  public class BuildResult
  {
    /// <summary>
    /// Nothing in this class sets success to true, so Success reads false unless the field is
    /// written elsewhere.
    /// </summary>
    bool success;

    /// <summary>
    /// Provides a default constructor.
    /// </summary>
    public BuildResult()
    {
      success = false;
    }

    #region Properties
    /// <summary>
    /// Indicates whether the build succeeded.
    /// </summary>
    public bool Success => this.success;

    #endregion
  }
}
