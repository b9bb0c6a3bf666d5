/*
 * Defines the abstract menu bar: subclasses supply storage, lookup and display, and this base adds
 * overloads and scans built on those members. The Add helpers pass a fixed ControlType and cast
 * the result. The short Find and FindByCaption overloads fill missing arguments with
 * ControlType.None, a null tag and a non-recursive search. The command lookups walk the indexer
 * from 0 up to Count. Delete unregisters the bar from Manager.Menus before the subclass deletes
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Debug = System.Diagnostics.Debug;
using Log = DevExpress.CodeRush.Diagnostics.Core.Log;
using EnvDTE;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Menus
{
  public abstract class MenuBar : MenuObject, IMenuContainer {
    protected abstract void DeleteBar();
    public abstract void Reset();
    public abstract void ShowPopup(int x, int y);
    public abstract void ShowPopup();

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

    public abstract IEnumerator<IMenuControl> GetEnumerator();

    public abstract IMenuControl Add(ControlType type);
    public abstract IMenuControl Find(ControlType type, string tag, bool recursive);
    public abstract IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
    public abstract IMenuControl Insert(int index, ControlType type);
    public abstract void RemoveAt(int index);

    public abstract int Count { get; }
    public abstract IMenuControl this[int index] { get; }

    protected internal override void CleanUp() {
    }
    /// <summary>
    /// Exceptions from either step are logged and swallowed rather than rethrown; if the
    /// unregistering throws, DeleteBar is skipped.
    /// </summary>
    public void Delete() {
      try {
        Manager.Menus.RemoveObject(this);
        DeleteBar();
      } 
      catch(Exception exc) {
        LogBase<Log>.SendException(exc);
      }
    }
    /// <summary>
    /// Searches the bar passed in, not this one, for a direct child whose Tag is DX. followed by
    /// the name; for example, actionName Refresh matches Tag DX.Refresh. The comparison is ordinal
    /// and case-sensitive, the first match wins and null means no match. Each child is cast to
    /// MenuControl as it is enumerated.
    /// </summary>
    public MenuControl FindItemByActionName(MenuBar menuBar, string actionName) {
      foreach(MenuControl childItem in menuBar) {
        if(childItem.Tag == "DX." + actionName)
          return childItem;
      }
      return null;
    }
    public virtual void SortByIndex() {
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    /// <summary>
    /// The cast assumes that Add returns an IMenuButton for ControlType.Button, or
    /// InvalidCastException is thrown; AddComboBox and AddPopup rely on the same kind of cast.
    /// </summary>
    public IMenuButton AddButton() {
      return (IMenuButton)Add(ControlType.Button);
    }
    public IMenuComboBox AddComboBox() {
      return (IMenuComboBox)Add(ControlType.ComboBox);
    }
    public IMenuControl AddDropdown() {
      return Add(ControlType.Dropdown);
    }
    public IMenuControl AddEdit() {
      return Add(ControlType.Edit);
    }
    public IMenuPopup AddPopup() {
      return (IMenuPopup)Add(ControlType.Popup);
    }
    /// <summary>
    /// These overloads all forward to the three-argument Find or FindByCaption, defaulting tag to
    /// null, type to ControlType.None and recursive to false.
    /// </summary>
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
    /// Removes whatever control sits at the given control's Index in this bar; a null control
    /// throws ArgumentNullException before anything is removed.
    /// </summary>
    public void Remove(IMenuControl control) {
      if(control == null)
        throw new ArgumentNullException("control");
      RemoveAt(control.Index);
    }

    /// <summary>
    /// Scans direct children only, skipping controls whose Command is null, and returns the first
    /// whose command name equals commandName by ordinal comparison.
    /// </summary>
    public IMenuControl FindByCommandName(string commandName) {
      int count = this.Count;
      for(int index = 0; index < count; index++) {
        IMenuControl menuControl = this[index];
        Command command = menuControl.Command;
        if(command != null && command.Name == commandName)
          return menuControl;
      }
      return null;
    }

    /// <summary>
    /// Requires both parts to match: Command.ID equal to commandId cast to int, and Command.Guid
    /// parsed into a Guid equal to commandGroup. For example, commandId 5 matches only a command
    /// with ID 5 in that group.
    /// </summary>
    public IMenuControl FindByCommandId(Guid commandGroup, uint commandId) {
      int count = this.Count;
      for(int index = 0; index < count; index++) {
        IMenuControl menuControl = this[index];
        Command command = menuControl.Command;
        if(command != null && command.ID == (int)commandId && new Guid(command.Guid) == commandGroup)
          return menuControl;
      }
      return null;
    }

    public bool IsEmpty { get { return Count == 0; } }
  }
}
