/*
 * Adds smart tag provider entries to the Visual Studio editor context menu and removes them again.
 * AddContextMenu first clears earlier entries, telling every registered provider to invalidate and
 * clear its items. It then notifies providers that the menu is showing and keeps the controls
 * returned by SmartTagUtils.AddMenuItems. A click raises Accepted, then either runs the matching
 * smart tag item or, when the path names a provider instead, opens that provider's popup menu
 * below the caret line.
 */
using System;
using Drawing = System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Menus;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;
using VSManager = DevExpress.CodeRush.VSCore.Manager;

namespace JalmeVo {
  public class SmartTagContextMenu {
    public event EventHandler Accepted; // executes BEFORE refactoring and It's undo stack entry is created!
    /// <summary>
    /// Set only by the constructor; when true, the fourth argument passed to AddMenuItems is false.
    /// </summary>
    bool _AddSmartTagsOnly;
    /// <summary>
    /// Controls added by the last AddContextMenu; null before any are added and after
    /// RemoveContextMenu, and both RemoveContextMenu and IsContextMenu check for that.
    /// </summary>
    IMenuControl[] _MenuItems;
    public SmartTagContextMenu() : this(false) {
    }

    public SmartTagContextMenu(bool addSmartTagsOnly) {
      _AddSmartTagsOnly = addSmartTagsOnly;
    }

    IMenuContainer GetEditorContextMenu() {
      return VSManager.Menus.Bars[VsCommonBar.Editor];
    }

    void OnAccepted() {
      if (Accepted != null) Accepted(this, EventArgs.Empty);
    }

    void AddContextMenuItems(IMenuContainer menu, SmartTagProviderBase[] items) {
      OnContextMenuShow();
      // The third argument is always true here, and ehButtonClick is handed over as the click
      // handler for the created buttons.
      _MenuItems = SmartTagUtils.AddMenuItems(menu, items, true, !_AddSmartTagsOnly, ehButtonClick);
    }

    void OnContextMenuInvalidate() {
      Array.ForEach(CodeRush.SmartTags.Providers, delegate(SmartTagProviderBase smartTag) {
        smartTag.OnContextMenuInvalidate();
        smartTag.ClearMenuItems();
      });
    }

    void OnContextMenuShow() {
      Array.ForEach(CodeRush.SmartTags.Providers, delegate(SmartTagProviderBase smartTag) { smartTag.OnContextMenuShow(); });
    }

    Drawing.Point GetPopupMenuPoint() {
      Drawing.Point popupMenuPoint = Drawing.Point.Empty;

      TextView textView = CodeRush.TextViews.Active;
      // An empty point tells ehButtonClick not to show a popup.
      if (textView == null) return popupMenuPoint;

      popupMenuPoint = CodeRush.SmartTags.GetPopupMenuPoint();
      // Moves the point down one line so the popup opens under the line; with LineHeight 16, (300,
      // 200) becomes (300, 216).
      popupMenuPoint.Offset(0, textView.LineHeight);
      return popupMenuPoint;
    }

    public void AddContextMenu(SmartTagProviderBase[] items) {
      try {
        // Runs before the checks, so an empty list or an unsupported language still removes the
        // previous entries.
        RemoveContextMenu();
        if (items == null || items.Length == 0)
          return;
        if (!ProductManager.SupportsLanguage(CodeRush.Language.Active)) return;
        IMenuContainer menu = GetEditorContextMenu();
        AddContextMenuItems(menu, items);
      }
      catch (Exception ex) {
        // Failures are logged and not rethrown.
        Log.SendException(ex);
      }
    }

    void ehButtonClick(object sender, MenuButtonClickEventArgs e) {
      IMenuButton button = e.Button;
      if (button == null)
        return;
      try {
        OnAccepted();
        // The handler is detached from the clicked button before the item is resolved or run.
        button.Click -= ehButtonClick;
        string smartTagItemPath = SmartTagUtils.GetItemPath(e.Button);
        ISmartTagItem smartTagItem = CodeRush.SmartTags.GetSmartTagItem(smartTagItemPath);
        // No item has this path, so the path may name a provider; its popup menu is shown instead
        // of running anything.
        if (smartTagItem == null) {
          SmartTagProviderBase smartTagProvider = CodeRush.SmartTags.Get(smartTagItemPath);
          if (smartTagProvider != null) {
            Drawing.Point popupMenuPoint = GetPopupMenuPoint();
            if (!popupMenuPoint.IsEmpty) {
              CodeRush.Source.ParseIfTextChanged();
              CodeRush.SmartTags.UpdateContext();
              smartTagProvider.ShowPopupMenu(popupMenuPoint, true);
              // Set only when the popup was actually shown.
              e.CancelDefault = true;
            }
          }
          else
            Log.SendWarning("Could not find smart tag menu item with the given path:, '{0}'", smartTagItemPath);
          return;
        }
        SmartTagUtils.Execute(smartTagItem);
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    public void RemoveContextMenu() {
      // Providers are invalidated even when no controls are stored.
      OnContextMenuInvalidate();
      if (_MenuItems == null) return;
      for (int i = 0; i < _MenuItems.Length; i++) {
        IMenuControl control = _MenuItems[i];
        // Popups have their own items cleaned up before the popup itself is deleted.
        if (control is IMenuPopup)
          SmartTagUtils.CleanUpMenuItems((IMenuPopup)control);
        control.Delete();
      }
      _MenuItems = null;
    }

    public bool IsContextMenu(string name) {
      if (_MenuItems == null)
        return false;
      if (name == null || name.Length == 0)
        return false;
      // Only popup controls whose bar name equals the converted name count as a match.
      string barName = SmartTagUtils.GetBarName(name);
      for (int i = 0; i < _MenuItems.Length; i++) {
        IMenuPopup control = _MenuItems[i] as IMenuPopup;
        if (control != null && control.Bar.Name == barName) return true;
      }
      return false;
    }
  }
}
