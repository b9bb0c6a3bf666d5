using System;
using System.ComponentModel;
namespace DevExpress.CodeRush.Core{
  /// <summary>
  /// Contains a collection of Office menus and buttons
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Obsolete("Use DevExpress.CodeRush.Menus.IMenuContainer")]
  public interface IOfficeContainer{
    /// <summary>
    /// Shortcut for adding a single button, alongside the general Add that takes an
    /// OfficeControlType.
    /// </summary>
    OfficeButton AddButton();
    /// <summary>
    /// Adds a button, drop-down button, or toggle-button to an Office control.
    /// </summary>
    OfficeControl Add(OfficeControlType aType);

    /// <summary>
    /// Returns the number of buttons belonging to an Office container, in the range 1 through the maximum number of objects in the collection.
    /// </summary>
    int Count{get;}

    /// <summary>
    /// True if the Office container has no Office controls
    /// </summary>
    bool IsEmpty{get;}

    /// <summary>
    /// Adds a button, drop-down button, or combo box to an Office control's collection at the specified position.
    /// </summary>
    OfficeControl Add(OfficeControlType aType, int aPosition);

    /// <summary>
    /// Adds a combo box to an Office control.
    /// </summary>
    OfficeComboBox AddComboBox();

    /// <summary>
    /// Adds a drop-down button to an Office Container's collection.
    /// </summary>
    OfficeControl AddDropDown();

    /// <summary>
    /// Adds a text box to an Office container's collection.
    /// </summary>
    OfficeControl AddEdit();

    /// <summary>
    /// Adds pop-up buttons to an Office container's collection.
    /// </summary>
    OfficePopup AddPopup();

    /// <summary>
    /// Returns a reference to a DevExpress Office control or Command Bar based on the attributes specified by the caption and type parameters
    /// </summary>
    OfficeControl Find(string caption);
    /// <summary>
    /// Returns a reference to a CodeRush Office control or Command Bar based on the attributes specified by the caption and type parameters
    /// </summary>
    OfficeControl Find(string caption, OfficeControlType type);

    /// <summary>
    /// Provides access to members of the Office container's collection.
    /// </summary>
    OfficeControl this[int index]{get;}
  }
}
