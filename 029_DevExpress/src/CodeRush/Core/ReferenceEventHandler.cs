namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// The event handler of events that have <see cref="ReferenceEventArgs"/> arguments.
  /// </summary>
  /// <param name="ea">Holds information about the event.</param>
  public delegate void ReferenceEventHandler(ReferenceEventArgs ea);
}
