namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The event handler of the <see cref="SmartTagHost.OnHidePreview(object,System.EventArgs)"/> event.
  /// </summary>
  /// <param name="sender">Holds a reference to the <see cref="SmartTagHost"/> that triggered the event.</param>
  /// <param name="ea">Holds information about the event.</param>
  public delegate void SmartTagHidePreviewEventHandler(object sender, SmartTagHidePreviewEventArgs ea);
}
