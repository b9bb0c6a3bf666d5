/*
 * Event data through which a refactoring reports whether it can be offered, and with what menu
 * caption, hint caption, hint text and sub-menu items. Every text property turns null into an
 * empty string. ClearValues resets availability to NotAvailable, sets all three texts to empty and
 * empties the sub-menu list, and only then clears the base. Sub-menu items are kept in an
 * ArrayList and handed out as a fresh SubMenuItem array.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Collections;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class CheckAvailabilityEventArgs : RefactoringEventArgs {
    RefactoringAvailability _Availability;
    string _MenuCaption;
    string _HintCaption;
    string _HintText;
    /// <summary>
    /// The initializer runs before the base constructor, and that constructor calls the overridden
    /// ClearValues, so the list already exists when Clear is called on it.
    /// </summary>
    ArrayList _SubMenuItems = new ArrayList();

    /// <summary>
    /// Relies on the base constructor's ClearValues call for the defaults: NotAvailable, empty
    /// texts and no sub-menu items.
    /// </summary>
    internal CheckAvailabilityEventArgs() {
    }
    internal CheckAvailabilityEventArgs(string menuCaption, string hintCaption, string hintText) {
      // Resets first, so a null argument leaves the matching text empty rather than null.
      ClearValues();
      if (menuCaption != null)
        _MenuCaption = menuCaption; ;
      if (hintCaption != null)
        _HintCaption = hintCaption;
      if (hintText != null)
        _HintText = hintText;
    }
    internal override void ClearValues() {
      _Availability = RefactoringAvailability.NotAvailable;
      _MenuCaption = string.Empty;
      _HintCaption = string.Empty;
      _HintText = string.Empty;
      _SubMenuItems.Clear();
      base.ClearValues();
    }
    public SubMenuItem[] GetSubMenuItems() {
      // Each call copies the list into a new array, so changing that array does not change the
      // stored items.
      return _SubMenuItems.ToArray(typeof(SubMenuItem)) as SubMenuItem[];
    }
    public SubMenuItem AddSubMenuItem(string name) {
      SubMenuItem subMenuItem = new SubMenuItem(name);
      _SubMenuItems.Add(subMenuItem);
      return subMenuItem;
    }
    /// <summary>
    /// A null item is ignored; the same item added twice is stored twice.
    /// </summary>
    public void AddSubMenuItem(SubMenuItem subMenuItem) {
      if (subMenuItem == null)
        return;
      _SubMenuItems.Add(subMenuItem);
    }
    public SubMenuItem AddSubMenuItem(string name, string caption) {
      SubMenuItem subMenuItem = new SubMenuItem(name, caption);
      _SubMenuItems.Add(subMenuItem);
      return subMenuItem;
    }
    public SubMenuItem AddSubMenuItem(string name, string caption, string hintText) {
      SubMenuItem subMenuItem = new SubMenuItem(name, caption, hintText);
      _SubMenuItems.Add(subMenuItem);
      return subMenuItem;
    }
    /// <summary>
    /// Uses the element's own type when the element implements IHasType, and otherwise the type of
    /// its declaration; no element, no typed declaration or no type reference gives false.
    /// </summary>
    public bool ElementTypeIs(string fullTypeName) {
      LanguageElement _Element = Element;
      if (_Element == null)
        return false;
      IHasType _HasType = _Element as IHasType;
      if (_HasType == null)
      {
          _HasType = _Element.GetDeclaration(false) as IHasType;
          if (_HasType == null)
              return false;
      }
      ITypeReferenceExpression type = _HasType.Type;
      if (type == null)
        return false;
      return type.Is(fullTypeName);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RefactoringAvailability Availability {
      get { return _Availability; }
      set {
        if (_Availability == value)
          return;
        _Availability = value;
      }
    }
    public string MenuCaption {
      get { return _MenuCaption; }
      set {
        if (value == null)
          value = string.Empty;
        _MenuCaption = value;
      }
    }
    public string HintCaption {
      get { return _HintCaption; }
      set {
        if (value == null)
          value = string.Empty;
        _HintCaption = value;
      }
    }
    public string HintText {
      get { return _HintText; }
      set {
        if (value == null)
          value = string.Empty;
        _HintText = value;
      }
    }
    public bool Available {
      get { return _Availability == RefactoringAvailability.Available; }
      // Setting false always stores NotAvailable, whatever value was there before.
      set {
        if (value)
          _Availability = RefactoringAvailability.Available;
        else
          _Availability = RefactoringAvailability.NotAvailable;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use the Available property instead.")]
    public bool IsAvailable {
      get { return _Availability == RefactoringAvailability.Available; }
      set {
        if (value)
          _Availability = RefactoringAvailability.Available;
        else
          _Availability = RefactoringAvailability.NotAvailable;
      }
    }
  }
} // End of namespace
