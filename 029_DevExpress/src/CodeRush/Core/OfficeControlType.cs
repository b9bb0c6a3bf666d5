/*
 * An obsolete, hidden enum of the control kinds that IOfficeContainer's Add and Find take. Its
 * values are explicit and not contiguous, so any new member needs its own number.
 */
using System;
using System.ComponentModel;
namespace DevExpress.CodeRush.Core{
  [Obsolete("Use types in DevExpress.CodeRush.Menus.ControlType")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum OfficeControlType{
    Button           =   4,
    ComboBox         =   7,
    DropDown         =   9,
    Edit             =  10,
    Popup            =  22
  }
}
