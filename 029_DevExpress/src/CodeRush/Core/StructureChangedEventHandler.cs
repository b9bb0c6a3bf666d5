namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the event handler of events that have <see cref="StructureChangedEventArgs"/> arguments.
  /// </summary>
  /// <param name="ea">An instance of a <see cref="StructureChangedEventArgs"/> containing information about an event in the structure.</param>
  public delegate void StructureChangedEventHandler(StructureChangedEventArgs ea);
}
