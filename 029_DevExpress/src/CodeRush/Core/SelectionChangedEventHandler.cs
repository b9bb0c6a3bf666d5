using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the event handler of events that have <see cref="SelectionChangedEventArgs"/> arguments.
  /// </summary>
  /// <param name="ea">An instance of a <see cref="SelectionChangedEventArgs"/> containing information about an event in the selection.</param>
  public delegate void SelectionChangedEventHandler(SelectionChangedEventArgs ea);
}
