namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The event handler of the <see cref="SmartTagHost.OnShowPreview(object,Core.SmartTagShowPreviewEventArgs)"/> event.
  /// </summary>
  /// <param name="sender">Holds a reference to the <see cref="SmartTagHost"/> that triggered the event.</param>
  /// <param name="ea">Holds information about the event.</param>
  public delegate void SmartTagShowPreviewEventHandler(object sender, SmartTagShowPreviewEventArgs ea);
}
