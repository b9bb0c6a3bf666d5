namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The event handler of events that have <see cref="SmartTagShowingEventArgs"/> arguments.
  /// </summary>
  /// <param name="ea">Holds information about the event.</param>
  public delegate void SmartTagShowingEventHandler(SmartTagShowingEventArgs ea);
}
