namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the text direction at given location in a text view.
  /// </summary>
  public enum TextDirection {
    /// <summary>
    /// Indicates the location is either absolutely empty or that the text direction at provided location is an orthogonal direction.
    /// <remarks>This option applies to both top/bottom location to return <see cref="TextDirection.Vertical"/>.</remarks>
    /// <remarks>This option applies to both left/right location to return <see cref="TextDirection.Horizontal"/>.</remarks>
    /// </summary>
    Orthogonal = 0x0,
    /// <summary>
    /// Returns Parallel to indicate either
    /// <para>a) the location is not absolutely empty (top or bottom only)</para>
    /// <para>b) the text direction at the location is parallel direction or</para>
    /// <para>c) the end of the text if the location is a left or right location</para>
    /// </summary>
    Parallel = 0x1,
    /// <summary>
    /// Indicates the text flows horizontally in the specified location.
    /// </summary>
    Horizontal = 0x2,
    /// <summary>
    /// Indicates the text flows vertically in the specified location.
    /// </summary>
    Vertical = 0x3,
  }
}
