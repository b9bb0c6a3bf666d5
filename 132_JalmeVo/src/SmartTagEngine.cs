/*
 * Coordinates the smart tag UI for a plug-in: the editor smart tag through an ISmartTagManager, a
 * popup menu of provider operations, the editor context menu entries and a timed "no operations"
 * hint. Manager, ContextMenu and Options are created lazily on first access, and Options is
 * static, so all engines share it. ShowPopupMenu closes any open code fix hint and any earlier
 * popup, takes a new SmartTagPopupMenu, and either closes it and shows the hint when it is empty,
 * or wires its events and shows it. Accepting from the manager or from the menu sets the plug-in's
 * CanCheckAvailability, and a menu item that is accepted is executed and the menu is hidden.
 */
using System;
using System.ComponentModel;
using Drawing = System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.Localization;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;

namespace JalmeVo {
  public class SmartTagEngine : ISmartTagEngine {
    static string STR_SmartTags = "Smart Tag!";
    static string STR_NoOperations = "There are no operations available.";

    /// <summary>
    /// Hint lifetime in milliseconds, passed to CloseByTimer.
    /// </summary>
    const int INT_HintTime = 1500;
    SmartTagEnginePlugIn _PlugIn;
    ISmartTagManager _Manager;
    SmartTagContextMenu _ContextMenu;
    SmartTagPopupMenu _PopupMenu;
    MessageHintBase _NoRefactoringsHint;
    /// <summary>
    /// Shared by every instance; filled by UpdateOptions on first read of Options.
    /// </summary>
    static SmartTagOptions _Options;
    public SmartTagEngine(SmartTagEnginePlugIn plugin) {
      _PlugIn = plugin;
      STR_SmartTags = Loc.GetString(589, "Smart Tag!");
      STR_NoOperations = Loc.GetString(588, "There are no operations available.");
    }

    SmartTagContextMenu CreateContextMenu() {
      return new SmartTagContextMenu(true);
    }

    Drawing.Point GetCursorScreenPoint() {
      Drawing.Point Result = Drawing.Point.Empty;
      // Empty is returned when there is no active view or caret, and also when reading
      // ScreenPosition throws.
      if ((CodeRush.TextViews.Active == null) || (CodeRush.Caret == null)) return Result;
      try {
        Result = CodeRush.Caret.ScreenPosition;
      }
      catch (Exception ex) {
        Log.SendException("SmartTag engine", ex);
        return Drawing.Point.Empty;
      }
      return Result;
    }

    #region UI event handlers
    void ehSmartTagAccepted(object sender, EventArgs e) {
      _PlugIn.CanCheckAvailability = true;
    }

    /// <summary>
    /// The menu is hidden in the finally block, so a failing item still closes it.
    /// </summary>
    void ehMenuAccepted(object sender, ISmartTagItem item) {
      _PlugIn.CanCheckAvailability = true;
      try {
        SmartTagUtils.Execute(item);
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
      finally {
        HidePopupMenu();
      }
    }

    void ehMenuClosed(object sender, EventArgs e) {
      HidePopupMenu();
    }
    #endregion

    private bool IsVS2005 {
      get { return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005); }
    }

    #region Public members
    /// <summary>
    /// True for any assigned menu, even one that is not yet showing.
    /// </summary>
    internal bool IsPopupMenuActive {
      get { return (_PopupMenu != null); }
    }

    public void ShowSmartTag(SmartTagProviderBase[] providers) {
      if (providers == null)
        return;
      TextView textView = CodeRush.Documents.ActiveTextView;
      // Reading Manager creates the manager on first use.
      if (Manager != null)
        Manager.Show(textView, providers);
    }

    public void ShowSmartTag(GetSmartTagProvidersHandler providersHandler) {
      if (providersHandler == null)
        return;
      TextView textView = CodeRush.Documents.ActiveTextView;
      if (Manager != null)
        Manager.Show(textView, providersHandler);
    }

    public void HideSmartTag() {
      if (Manager != null)
        Manager.Hide();
    }

    public Drawing.Point GetPopupMenuPoint() {
      TextView textView = CodeRush.TextViews.Active;
      // Without a selection, the popup goes to the caret's screen point.
      if ((textView == null) || (textView.Selection == null)) return this.GetCursorScreenPoint();
      // Pixels added below the point when the selection is not empty.
      int lineDistance = 5;
      DevExpress.CodeRush.StructuralParser.SourceRange selRange = textView.Selection.LogicalRange;
      int popupOffset;
      DevExpress.CodeRush.StructuralParser.SourcePoint Result = selRange.Start;
      DevExpress.CodeRush.StructuralParser.SourcePoint Start = selRange.Start;
      DevExpress.CodeRush.StructuralParser.SourcePoint End = selRange.End;

      int popupLine = End.Line;
      // A selection ending at offset 0 or 1 ends before any text on its last line, so the popup
      // goes to the line above; for a selection from (3,5) to (5,1), popupLine becomes 4.
      if (End.Offset <= 1)
        popupLine--;
      if (popupLine == 0) popupLine = 1;
      // The start column is used only when the selection begins on the popup line; in the
      // (3,5)–(5,1) example, popupOffset is 1.
      if (Start.Line == popupLine)
        popupOffset = Start.Offset;
      else
        popupOffset = 1;

      int firstVisibleOffset = textView.TextDocument.TabColumnToOffset(popupLine, textView.GetDisplayLeftColumn(popupLine));
      // Keeps the point from falling left of the horizontally scrolled visible area.
      if (popupOffset < firstVisibleOffset) popupOffset = firstVisibleOffset;
      Result = new DevExpress.CodeRush.StructuralParser.SourcePoint(popupLine, popupOffset);
      Drawing.Point outPoint = textView.GetScreenPoint(Result);
      // A point off screen falls back to the caret.
      if (outPoint == GraphicServices.InvalidPoint)
        outPoint = this.GetCursorScreenPoint();

      if (selRange.Start != selRange.End)
        outPoint.Offset(0, lineDistance);

      int bottom = textView.ScreenBounds.Bottom;
      // A point below the view is pulled back inside it, by half the view's height.
      if (bottom < outPoint.Y)
        outPoint.Y = bottom - (textView.ScreenBounds.Height / 2);

      return outPoint;
    }

    public Drawing.Point GetBigHintLocation() {
      if (_PopupMenu == null) return Drawing.Point.Empty;
      return _PopupMenu.GetBigHintLocation();
    }

    public void ShowPopupMenu(Drawing.Point location, SmartTagProviderBase[] providers) {
      // Uses handleKeys true and no notification.
      ShowPopupMenu(location, providers, false);
    }

    public void ShowPopupMenu(Drawing.Point location, SmartTagProviderBase[] providers, bool showNotification) {
      ShowPopupMenu(location, providers, true, showNotification);
    }

    public void ShowPopupMenu(Drawing.Point location, SmartTagProviderBase[] providers, bool handleKeys, bool showNotification) {
      if (showNotification) {
        // Null or empty providers are caught here only when a notification is wanted; otherwise
        // they go on to Create.
        if ((providers == null) || (providers.Length == 0)) {
          ShowNoProvidersNotification();
          return;
        }
      }
      bool menuIsEmpty;
      SmartTagPopupMenu popupMenu = SmartTagPopupMenu.Create(location, providers, handleKeys, out menuIsEmpty);
      ShowPopupMenu(location, popupMenu, menuIsEmpty, showNotification);
    }
    internal void ShowPopupMenu(Drawing.Point location, SmartTagPopupMenu popupMenu, bool menuIsEmpty, bool showNotification) {
      if (CodeRush.Issues.CodeFixHint != null)
        CodeRush.Issues.CloseCodeFixHint();

      if (_PopupMenu != null) {
        // The old menu's events are detached before _PopupMenu is pointed at the new menu, so the
        // old menu no longer reaches ehMenuClosed or ehMenuAccepted.
        _PopupMenu.MenuClosed -= ehMenuClosed;
        _PopupMenu.Accepted -= ehMenuAccepted;
        HidePopupMenu();
        // HidePopupMenu skips menus without HandleKeys, so ClosePopupMenu makes sure the old menu
        // is closed anyway.
        ClosePopupMenu();
      }

      _PopupMenu = popupMenu;

      if (menuIsEmpty) {
        _PopupMenu.Close();
        _PopupMenu = null;
        if (showNotification)
          ShowNotification(STR_SmartTags, STR_NoOperations);
        return;
      }
      // With the async option, a menu parented by the smart tag window gets no handlers from this
      // engine.
      if (Options.UseAsyncSmartTagMenu) {
        if (!_PopupMenu.ParentedBySmartTagWindow) {
          _PopupMenu.MenuClosed += ehMenuClosed;
          _PopupMenu.Accepted += ehMenuAccepted;
        }
      }
      else {
        _PopupMenu.MenuClosed += ehMenuClosed;
        _PopupMenu.Accepted += ehMenuAccepted;
      }

      _PopupMenu.ShowPopup(location);
    }

    public void HidePopupMenu() {
      if (_PopupMenu != null) {
        // A menu that does not handle keys is left open here; ClosePopupMenu closes it without
        // that check.
        if (!_PopupMenu.HandleKeys) return;
        ClosePopupMenu();
        CodeRush.Refactoring.MenuDeactivated();
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ClosePopupMenu() {
      if (_PopupMenu != null) {
        _PopupMenu.Close();
        _PopupMenu = null;
      }
    }

    public void ShowNoProvidersNotification() {
      ShowNotification(STR_SmartTags, STR_NoOperations);
    }
    public void ShowNotification(string title, string msg) {
      // Detached first, so closing the old hint cannot clear the field after it has been replaced
      // by the new one.
      if (_NoRefactoringsHint != null)
        _NoRefactoringsHint.Closed -= ehNoRefactoringsHintClosed;
      CloseNotification();
      // When notifications are off, the old hint is still closed and nothing new is shown.
      if (Options.ShowNotification) {
        _NoRefactoringsHint = CodeRush.BigHint.ShowAtCaret(title, msg);
        _NoRefactoringsHint.Closed += ehNoRefactoringsHintClosed;
        _NoRefactoringsHint.CloseByTimer(INT_HintTime);
      }
    }

    public void CloseNotification() {
      if (_NoRefactoringsHint == null) return;
      _NoRefactoringsHint.Close();
      _NoRefactoringsHint = null;
    }

    public void AddContextMenu(SmartTagProviderBase[] items) {
      if (items == null) return;
      ContextMenu.AddContextMenu(items);
    }

    public void RemoveContextMenu() {
      ContextMenu.RemoveContextMenu();
    }

    public bool IsContextMenu(string name) {
      if (name == null || name.Length == 0)
        return false;
      return ContextMenu.IsContextMenu(name);
    }

    public void UpdateSmartTagManager() {
      if (_Manager != null) {
        _Manager.Accepted -= ehSmartTagAccepted;
        _Manager.Dispose();
      }
      // The manager kind depends on the options and on the Visual Studio version.
      if (!Options.UseVs2005SmartTags)
        _Manager = CodeRush.SmartTags.CreateManager("Default");
      else if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
        _Manager = CodeRush.SmartTags.CreateManager("Whidbey");
      else
        _Manager = CodeRush.SmartTags.CreateManager("VisualStudio10");
      // On a null manager no handler is attached, and the next read of Manager tries again.
      if (_Manager == null) return;
      _Manager.Accepted += ehSmartTagAccepted;
    }

    /// <summary>
    /// Only the manager is released; the popup, the context menu and the hint are left as they are.
    /// </summary>
    public void Dispose() {
      if (_Manager == null) return;
      _Manager.Accepted -= ehSmartTagAccepted;
      _Manager.Dispose();
      _Manager = null;
    }

    public static void UpdateOptions() {
      _Options = new SmartTagOptions();
      _Options.Load();
    }
    void ehNoRefactoringsHintClosed(object sender, EventArgs e) {
      // Clears the field once a hint closes by itself, for example through its timer.
      _NoRefactoringsHint = null;
    }
    #endregion

    public DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu GetContentProvidersPopupMenu() {
      // Null when no popup menu is assigned.
      if (PopupMenu == null) return null;
      return PopupMenu.GetPopupMenu();
    }

    #region Public Properties
    public ISmartTagManager Manager {
      get {
        if (_Manager == null)
          UpdateSmartTagManager();
        return _Manager;
      }
    }

    public SmartTagContextMenu ContextMenu {
      get {
        if (_ContextMenu == null)
          _ContextMenu = CreateContextMenu();
        return _ContextMenu;
      }
    }

    public SmartTagPopupMenu PopupMenu {
      get { return _PopupMenu; }
    }

    public static SmartTagOptions Options {
      get {
        if (_Options == null)
          UpdateOptions();
        return _Options;
      }
    }

    public bool IsSmartTagVisible {
      get {
        // Reads the field rather than Manager, so checking visibility never creates a manager.
        if (_Manager == null)
          return false;
        return _Manager.Visible;
      }
    }

    public bool IsPopupMenuVisible {
      get {
        // True when either the manager's own menu or this engine's popup is active.
        if ((_Manager != null) && (_Manager.Visible) && (_Manager.MenuActive))
          return true;
        if ((_PopupMenu != null) && _PopupMenu.IsActive)
          return true;
        return false;
      }
    }
    #endregion
  }
}
