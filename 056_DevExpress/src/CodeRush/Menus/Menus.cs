/*
 * Defines an abstract layer over Visual Studio command bars and a registry that tracks the menu
 * objects created through it. MenuBarFinder maps the well-known bars to derived getters, and
 * CommandBarFromId gives them a way to ask the IVsProfferCommands service for a bar by command
 * group and id. MenuBars, MenuControl and MenuManager leave the actual command-bar work to derived
 * classes, and MenuBars reaches the well-known bars through the manager's finder. A MenuObject
 * joins the manager's table when it calls Initialize. It is cleaned up through RemoveObject,
 * ClearAll or ShutDown, and dead entries are pruned lazily.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;
using VSLangProj;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics.Menus;
using DevExpress.CodeRush.Interop;

namespace DevExpress.CodeRush.Menus {
  public abstract class MenuBarFinder {
    /// <summary>
    /// Cached after the first successful service query; while it stays null, each call queries
    /// again.
    /// </summary>
    EnvDTE.IVsProfferCommands m_ProfferCommands;
    protected abstract MenuBar GetMainMenu();
    protected abstract MenuBar GetFileMenu();
    protected abstract MenuBar GetEditMenu();
    protected abstract MenuBar GetDebugMenu();
    protected abstract MenuBar GetToolsMenu();
    protected abstract MenuBar GetWindowMenu();
    protected abstract MenuBar GetHelpMenu();
    protected abstract MenuBar GetEditorContext();
    protected abstract MenuBar GetProjectContext();
    protected abstract MenuBar GetSolutionContext();
    protected abstract MenuBar GetDevExpress();
    protected abstract MenuBar GetModulesWindowContext();

    /// <summary>
    /// Returns the raw command bar object or null; a missing service and a failing FindCommandBar
    /// are both logged rather than thrown. The Guid is copied to a local because FindCommandBar
    /// takes it by ref.
    /// </summary>
    protected object CommandBarFromId(CommandBarId commandBarId) {
      if (m_ProfferCommands == null) {
        m_ProfferCommands = Services.QueryService(typeof(EnvDTE.IVsProfferCommands).GUID) as EnvDTE.IVsProfferCommands;
        if (m_ProfferCommands == null) {
          Log.SendErrorWithStackTrace("Could not query for IVsProfferCommands service.");
          return null;
        }
      }
      Guid commandBarGuid = commandBarId.CommandGroup;
      try {
        return m_ProfferCommands.FindCommandBar(IntPtr.Zero, ref commandBarGuid, (uint)commandBarId.BarId);
      } catch (Exception e) {
        Log.SendException(string.Format("IVsProfferCommands.FindCommandBar() failed when called "), e);
        return null;
      }
    }

    /// <summary>
    /// Values without a case fall through to null.
    /// </summary>
    public MenuBar GetCommonBar(VsCommonBar bar) {
      switch (bar) {
        case VsCommonBar.MainMenu: return GetMainMenu();
        case VsCommonBar.FileMenu: return GetFileMenu();
        case VsCommonBar.EditMenu: return GetEditMenu();
        case VsCommonBar.DebugMenu: return GetDebugMenu();
        case VsCommonBar.ToolsMenu: return GetToolsMenu();
        case VsCommonBar.WindowMenu: return GetWindowMenu();
        case VsCommonBar.HelpMenu: return GetHelpMenu();
        case VsCommonBar.EditorContext: return GetEditorContext();
        case VsCommonBar.ProjectContext: return GetProjectContext();
        case VsCommonBar.SolutionContext: return GetSolutionContext();
        case VsCommonBar.DevExpress: return GetDevExpress();
        case VsCommonBar.ModulesWindowContext: return GetModulesWindowContext();
      }
      return null;
    }
  }

  public abstract class MenuBars : IEnumerable<MenuBar> {
    /// <summary>
    /// The finder is fetched from the manager on every access and is not cached here.
    /// </summary>
    public MenuBar this[VsCommonBar bar] {
      get {
        MenuBarFinder finder = DevExpress.CodeRush.VSCore.Manager.Menus.GetMenuBarFinder();
        return finder.GetCommonBar(bar);
      }
    }
    public abstract MenuBar Add(string name, BarPosition position);
    public abstract MenuBar Add(string name);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract MenuBar Add(string name, bool temprary);
    public abstract int Count { get; }
    public abstract bool Exists(string name);
    public abstract MenuBar FindByID(int id);
    public abstract MenuBar this[int index] { get; }
    public abstract MenuBar this[string name] { get; }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// Count is read again on each step, so the sequence follows the bar list as it stands while it
    /// is being enumerated.
    /// </summary>
    public IEnumerator<MenuBar> GetEnumerator() {
      for (int i = 0; i < Count; ++i)
        yield return this[i];
    }

    public abstract void ReleaseFocus();
    public abstract MenuBar GetMenuBar(string name);
  }

  public abstract class MenuControl : MenuObject, IMenuControl {
    protected abstract void DeleteControl();
    /// <summary>
    /// The Copy and Move shorthands pass a null bar when no bar is given, and pass -1 as the index
    /// in the ToEnd forms.
    /// </summary>
    public void Copy(int index) { CopyTo(null, index); }
    public void CopyToEnd(MenuBar bar) { CopyTo(bar, -1); }
    public void CopyToEnd() { CopyTo(null, -1); }
    public abstract void CopyTo(MenuBar bar, int index);
    /// <summary>
    /// Does nothing while Visual Studio is shutting down. Otherwise the object is unregistered
    /// first, which runs CleanUp if it is still alive, and only then is the control itself deleted.
    /// </summary>
    public void Delete() {
      if (DevExpress.CodeRush.VSCore.Manager.IsVSShutingDown)
        return;
      DevExpress.CodeRush.VSCore.Manager.Menus.RemoveObject(this);
      DeleteControl();
    }
    public abstract void Execute();
    public void MoveTo(int index) { MoveTo((MenuBar)null, index); }
    public void MoveToEnd(MenuBar bar) { MoveTo(bar, -1); }
    public void MoveToEnd() { MoveTo((MenuBar)null, -1); }
    public abstract void MoveTo(MenuBar bar, int index);
    public abstract void Reset();
    public abstract void SetFocus();
    public abstract bool BeginGroup { get; set; }
    public abstract bool BuiltIn { get; }
    public abstract string Caption { get; set; }
    public abstract EnvDTE.Command Command { get; }
    public abstract string DescriptionText { get; set; }
    public abstract bool Enabled { get; set; }
    public abstract int Height { get; set; }
    public abstract int HelpContextID { get; set; }
    public abstract string HelpFile { get; set; }
    public abstract int ID { get; }
    public abstract int Index { get; }

    bool IMenuControl.IsAlive { get { return IsAlive; } }

    public abstract bool IsPriorityDropped { get; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract ControlOLEUsage OLEUsage { get; set; }
    public abstract string OnAction { get; set; }
    public abstract string Parameter { get; set; }
    public abstract MenuBar Parent { get; }
    public abstract int Priority { get; set; }
    public abstract string Tag { get; set; }
    public abstract string TooltipText { get; set; }
    public abstract ControlType Type { get; }
    public abstract bool Visible { get; set; }
    public abstract int Width { get; set; }
    protected internal override void CleanUp() { }
    public abstract int SortedIndex { get; set; }
  }

  public abstract class MenuManager {
    /// <summary>
    /// Maps each registered object's GetHashCode value to the object; every access is made under a
    /// lock on this table.
    /// </summary>
    private Hashtable _Objects = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();

    protected internal abstract void Initialize(DTE applicationObject);
    public abstract IMenuControl CreateControl(Object ctrl);
    [Obsolete("Use CreateControlForCommand(string commandName, IMenuContainer bar, int index) instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected abstract IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index);
    protected abstract IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index);
    /// <summary>
    /// Works on a copy of the entries so that removing them does not disturb the loop. When
    /// shutting down, every object is cleaned up; otherwise only live ones are, and dead ones are
    /// simply dropped. In both cases the table ends up empty.
    /// </summary>
    private void ClearAll(bool shuttingDown) {
      lock (_Objects) {
        DictionaryEntry[] objectEntries = new DictionaryEntry[_Objects.Count];
        _Objects.CopyTo(objectEntries, 0);
        foreach (DictionaryEntry entry in objectEntries) {
          MenuObject obj = entry.Value as MenuObject;
          if (obj != null) {
            if (shuttingDown || obj.IsAlive)
              obj.CleanUp();
          }
          _Objects.Remove(entry.Key);
        }
      }
    }
    protected internal virtual void ShutDown() {
      ClearAll(true);
    }
    /// <summary>
    /// The key is the hash code, so an object whose hash code is already present is not added, and
    /// the first one stays registered.
    /// </summary>
    protected internal void AddObject(MenuObject obj) {
      if (obj == null)
        throw new ArgumentNullException("obj");
      lock (_Objects) {
        if (!_Objects.ContainsKey(obj.GetHashCode()))
          _Objects.Add(obj.GetHashCode(), obj);
      }
    }
    /// <summary>
    /// Returns only a live object. A dead entry, or one that is not a MenuObject, is removed for
    /// that key, and an absent key yields null.
    /// </summary>
    protected internal MenuObject FindObject(int hashCode) {
      lock (_Objects) {
        MenuObject item = _Objects[hashCode] as MenuObject;
        if (item != null && item.IsAlive)
          return item;
        _Objects.Remove(hashCode);
        return null;
      }
    }
    /// <summary>
    /// A dead object stays in the table untouched until FindObject or RemoveDeadObjects drops it.
    /// </summary>
    protected internal void RemoveObject(MenuObject obj) {
      if (obj == null)
        throw new ArgumentNullException("obj");
      lock (_Objects) {
        if (obj.IsAlive) {
          obj.CleanUp();
          _Objects.Remove(obj.GetHashCode());
        }
      }
    }
    protected internal void RemoveDeadObjects() {
      lock (_Objects) {
        DictionaryEntry[] objectEntries = new DictionaryEntry[_Objects.Count];
        _Objects.CopyTo(objectEntries, 0);
        foreach (DictionaryEntry entry in objectEntries) {
          MenuObject obj = entry.Value as MenuObject;
          if (obj == null || !obj.IsAlive)
            _Objects.Remove(entry.Key);
        }
      }
    }
    public void ClearAll() {
      ClearAll(false);
    }
    public abstract IMenuControl GetControl(Object ctrl);

    /// <summary>
    /// A popup container is resolved to its bar. If the container is neither a bar nor a popup, bar
    /// stays null and reading its Name throws. That exception, like any from the derived overload,
    /// is logged with the command, bar name and index, and null is returned.
    /// </summary>
    public IMenuControl CreateControlForCommand(string commandName, IMenuContainer container, int index) {
      string containerName = string.Empty;
      MenuBar bar = container as MenuBar;
      if (bar == null && container is IMenuPopup)
        bar = (container as IMenuPopup).Bar;
      try {
        containerName = bar.Name;
        return CreateControlForCommand(commandName, bar, index);
      } catch (Exception e) {
        string message = string.Format("Can not create menu control for command: {0}, {1}, {2}", commandName, containerName, index);
        DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendException(message, e);
        return null;
      }
    }
    public abstract MenuBar GetBar(Object bar);
    public abstract MenuBarFinder GetMenuBarFinder();

    /// <summary>
    /// Goes through the Bars indexer, which asks the current finder for the main menu.
    /// </summary>
    public virtual MenuBar MainMenuBar {
      get { return Bars[VsCommonBar.MainMenu]; }
    }
    public abstract MenuBars Bars { get; }
  }

  public abstract class MenuObject : IDisposable {
    protected internal abstract void CleanUp();
    /// <summary>
    /// Derived classes must call this for the manager to track them; without it, ClearAll, ShutDown
    /// and FindObject never see the object.
    /// </summary>
    protected void Initialize() {
      DevExpress.CodeRush.VSCore.Manager.Menus.AddObject(this);
    }

    /// <summary>
    /// Unregisters only while the manager reports itself initialized.
    /// </summary>
    void IDisposable.Dispose() {
      if (DevExpress.CodeRush.VSCore.Manager.Initialized)
        DevExpress.CodeRush.VSCore.Manager.Menus.RemoveObject(this);
    }

    protected internal abstract bool IsAlive { get; }
  }
}
