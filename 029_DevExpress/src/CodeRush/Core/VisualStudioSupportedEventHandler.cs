namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Represents an event handler which is called whenever a Visual Studio version is supported.
  /// </summary>
  /// <param name="ea">Parent <see cref="VisualStudioSupportedEventArgs"/> object.</param>
  public delegate void VisualStudioSupportedEventHandler(VisualStudioSupportedEventArgs ea);
}
