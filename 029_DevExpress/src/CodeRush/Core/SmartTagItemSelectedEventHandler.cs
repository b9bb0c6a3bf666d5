namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Represents the event handler of the <see cref="DevExpress.CodeRush.Core.SmartTagItem.Selected"/> event.
  /// </summary>
  public delegate void SmartTagItemSelectedEventHandler(object sender, SmartTagItem item);
}
