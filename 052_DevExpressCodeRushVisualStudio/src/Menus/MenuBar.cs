/*
 * Abstract base for a menu or toolbar bar that is also a container of menu controls. Derived
 * classes supply storage, lookup and layout through the abstract members, and this class builds
 * convenience overloads on top of them. The typed Add helpers cast the result of Add, the Find and
 * FindByCaption overloads fill in ControlType.None, a null tag or recursive false, and Remove goes
 * through RemoveAt. Delete first unregisters the bar from the active MenuManager and then lets the
 * subclass destroy it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using DevExpress.CodeRush.Platform.Diagnostics;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Menus {
  // MenuBar
  public abstract class MenuBar : MenuObject, IMenuContainer {
    #region Methods
    protected internal override void CleanUp() { }

    /// <summary>
    /// Any exception from unregistering or from DeleteBar is logged and swallowed, so callers never
    /// see a failure; when no MenuManager is active, only DeleteBar runs.
    /// </summary>
    public void Delete() {
      try {
        if(MenuManager.ActiveManager != null)
          MenuManager.ActiveManager.RemoveObject(this);

        DeleteBar();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }
    protected abstract void DeleteBar();

    /// <summary>
    /// Walks the direct items of the menuBar argument, not of this instance, and returns the first
    /// whose Tag equals actionName, or null when none matches.
    /// </summary>
    public MenuControl FindItemByActionName(MenuBar menuBar, string actionName) {
      foreach(MenuControl menuItem in menuBar) {
        if(menuItem.Tag == actionName)
          return menuItem;
      }
      return null;
    }
    public MenuControl FindDXItemByActionName(MenuBar menuBar, string prefix, string actionName) {
      return FindItemByActionName(menuBar, "DX.", actionName);
    }
    /// <summary>
    /// Joins prefix and actionName into one tag before searching, so prefix "X." with "Save" looks
    /// for the tag "X.Save".
    /// </summary>
    public MenuControl FindItemByActionName(MenuBar menuBar, string prefix, string actionName) {
      return FindItemByActionName(menuBar, prefix + actionName);
    }

    public abstract void Reset();
    public abstract void ShowPopup(int x, int y);
    public abstract void ShowPopup();

    public virtual void SortByIndex() { }
    #region IMenuContainer Members
    /// <summary>
    /// Non-generic enumeration forwards to the abstract generic GetEnumerator, so both kinds of
    /// foreach see the same items.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    public IMenuButton AddButton() {
      return (IMenuButton) Add(ControlType.Button);
    }

    public IMenuComboBox AddComboBox() {
      return (IMenuComboBox) Add(ControlType.ComboBox);
    }

    public IMenuControl AddDropdown() {
      return Add(ControlType.Dropdown);
    }

    public IMenuControl AddEdit() {
      return Add(ControlType.Edit);
    }

    public IMenuPopup AddPopup() {
      return (IMenuPopup) Add(ControlType.Popup);
    }

    public IMenuControl Find(ControlType type, string tag) {
      return Find(type, tag, false);
    }

    public IMenuControl Find(ControlType type, bool recursive) {
      return Find(type, null, recursive);
    }

    public IMenuControl Find(ControlType type) {
      return Find(type, null, false);
    }

    public IMenuControl Find(string tag, bool recursive) {
      return Find(ControlType.None, tag, recursive);
    }

    public IMenuControl Find(string tag) {
      return Find(ControlType.None, tag, false);
    }

    public IMenuControl FindByCaption(ControlType type, string caption) {
      return FindByCaption(type, caption, false);
    }

    public IMenuControl FindByCaption(string caption, bool recursive) {
      return FindByCaption(ControlType.None, caption, recursive);
    }

    public IMenuControl FindByCaption(string caption) {
      return FindByCaption(ControlType.None, caption, false);
    }

    /// <summary>
    /// Removal is by position: control.Index must be the control's current index in this bar,
    /// because RemoveAt receives that number and not the control itself.
    /// </summary>
    public void Remove(IMenuControl control) {
      if(control == null)
        throw new ArgumentNullException("control");

      RemoveAt(control.Index);
    }

    /// <summary>
    /// Scans only the direct children by index and skips any whose Command is null. It returns the
    /// first control whose command name matches exactly, and null when none does.
    /// </summary>
    public IMenuControl FindByCommandName(string commandName) {
      int count = Count;
      for(int i = 0; i < count; i++) {
        IMenuControl control = this[i];
        Command command = control.Command;
        if(command != null && command.Name == commandName)
          return control;
      }
      return null;
    }

    public abstract IEnumerator<IMenuControl> GetEnumerator();
    public abstract IMenuControl Add(ControlType type);
    public abstract IMenuControl Find(ControlType type, string tag, bool recursive);
    public abstract IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
    public abstract IMenuControl Insert(int index, ControlType type);
    public abstract void RemoveAt(int index);
    public abstract int Count { get; }
    public abstract IMenuControl this[int index] { get; }
    #endregion
    #endregion
    #region Properties
    public abstract bool AdaptiveMenu { get; set; }
    public abstract bool BuiltIn { get; }
    public abstract string Context { get; set; }

    public abstract bool Enabled { get; set; }

    public abstract int Height { get; set; }
    public abstract int ID { get; }
    public abstract int Index { get; }
    public abstract int Left { get; set; }
    public abstract string LocalizedName { get; set; }

    public abstract string Name { get; set; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract object Parent { get; }

    public abstract BarPosition Position { get; set; }
    public abstract BarProtection Protection { get; set; }
    public abstract int RowIndex { get; set; }
    public abstract int Top { get; set; }
    public abstract BarType Type { get; }

    public abstract bool Visible { get; set; }

    public abstract int Width { get; set; }

    #region IMenuContainer Members
    public bool IsEmpty { get { return Count == 0; } }
    #endregion
    #endregion
  }
}
