using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Occurs when the user clicks a Button, before the Button is depressed.
  /// This event allows you to take appropriate actions prior to pressing the Button. 
  /// </summary>
  [Obsolete("Use DevExpress.CodeRush.Menus")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public delegate void OfficeButtonClickHandler(OfficeButtonEventArgs ea);
}
