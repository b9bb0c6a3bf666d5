/*
 * Shows and hides a set of registered UI items, such as hints, so they appear only while their
 * Visual Studio window is active and no modal dialog is open. The manager subscribes to EventNexus
 * window, text view, deactivation and modal dialog events when it is constructed, and Stop must be
 * called to unsubscribe. It remembers the window that was active when the first item was shown.
 * Each item then decides, through CanShow, whether to appear for that window and the focused one.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Drawing;
using EnvDTE;
using System.Windows.Forms;
using Diag = DevExpress.CodeRush.Diagnostics;

namespace CybeNia {
  public class ChangeDialogModeEventArgs : EventArgs {
    DialogMode _TargetMode;
    DialogMode _SaveMode;
    Point _TargetLocation;
    public ChangeDialogModeEventArgs(DialogMode targetMode, DialogMode saveMode)
      : this(targetMode, Point.Empty, saveMode) {}

    public ChangeDialogModeEventArgs(DialogMode targetMode, Point targetLocation, DialogMode saveMode) {
      _TargetMode = targetMode;
      _SaveMode = saveMode;
      _TargetLocation = targetLocation;
    }
    public DialogMode TargetMode {
      get { return _TargetMode; }
    }
    public DialogMode SaveMode {
      get { return _SaveMode; }
    }
    public Point TargetLocation {
      get { return _TargetLocation; }
    }
  }

  public class VSDependentUIManager {
    /// <summary>
    /// The window the items are tied to; it is set when an item is first shown or a text view
    /// activates, and reset when the items are cleared.
    /// </summary>
    Window _ActiveDteWindow;
    ContextProviderBase _ModalDialog;

    List<IVSDependentUI> _Items;

    public VSDependentUIManager() {
      HandleEvents();
    }
    private void HandleEvents() {
      EventNexus.WindowActivated += new WindowActivatedHandler(EventNexus_WindowActivated);
      EventNexus.TextViewActivated += new TextViewHandler(EventNexus_TextViewActivated);
      EventNexus.TextViewDeactivated += new TextViewHandler(EventNexus_TextViewDeactivated);
      EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
      EventNexus.ModalDialogActivated += new SimpleEventHandler(EventNexus_ModalDialogActivated);
    }
    private void UnHandleEvents() {
      EventNexus.WindowActivated -= new WindowActivatedHandler(EventNexus_WindowActivated);
      EventNexus.TextViewActivated -= new TextViewHandler(EventNexus_TextViewActivated);
      EventNexus.TextViewDeactivated -= new TextViewHandler(EventNexus_TextViewDeactivated);
      EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
      EventNexus.ModalDialogActivated -= new SimpleEventHandler(EventNexus_ModalDialogActivated);
    }

    /// <summary>
    /// Hints are shown through CodeRush.Hints and other items show themselves; an exception from
    /// one item is logged and the remaining items are still shown.
    /// </summary>
    private void ShowItems(Window focused) {
      foreach (IVSDependentUI item in Items) {
        if (!item.CanShow(_ActiveDteWindow, focused))
          continue;
        try {
          if (item is HintWindowBase)
            CodeRush.Hints.ShowHint((HintWindowBase)item);
          else
            item.Show();
        } catch (Exception e) {
          Diag.LogBase<Diag.TextViews.Log>.SendException(e);
        }
      }
    }
    private void HideItems(bool clear) {
      foreach (IVSDependentUI item in Items) {
        if (item is HintWindowBase)
          CodeRush.Hints.HideHint((HintWindowBase)item);
        else
          item.Hide(); 
      }
      // Without clear, items stay registered and can be shown again; with clear they are also
      // closed and forgotten.
      if (!clear)
        return;
      foreach (IVSDependentUI item in Items)
        item.Close();
      _Items.Clear();
      _ActiveDteWindow = null;
    }
    /// <summary>
    /// Returning to the remembered window shows the items again; any other window hides them only
    /// while a modal dialog is active, and otherwise they stay as they are. A null window, as
    /// passed on text view deactivation, matches when no window is remembered.
    /// </summary>
    private void ChangeUIVisibility(EnvDTE.Window activeWindow) {
      if (_ActiveDteWindow == activeWindow) {
        ShowItems(activeWindow);
        return;
      }
      if (IsModalDialogActive)
        HideItems(false);
    }
    bool IsModalDialogActive {
      get {
        if (ModalDialog == null)
          return false;
        
        return ModalDialog.IsContextSatisfied("");
      }
    } 
    ContextProviderBase ModalDialog {
      get {
        // The provider is cached once found; while it is missing, the search repeats on every call
        // and this property never reports a modal dialog.
        if (_ModalDialog != null)
          return _ModalDialog;
        
        foreach (ContextProviderBase item in CodeRush.Context.Providers) {
          if (item.DisplayName == "Focus\\Modal Dialog") {
            _ModalDialog = item;
            break;
          }
        }
        return _ModalDialog;
      }
    }
    List<IVSDependentUI> Items {
      get {
        if (_Items == null)
          _Items = new List<IVSDependentUI>();
        return _Items; 
      }
    }
    public void ShowUI(IVSDependentUI item) {
      if (item == null)
        return;
      if (!Items.Contains(item))
        Items.Add(item);
      // Only the first item shown fixes the window, and later items join it.
      if (_ActiveDteWindow == null)
        _ActiveDteWindow = CodeRush.Windows.Active;
      if (!IsModalDialogActive)
        ShowItems(CodeRush.Windows.Active);
    }
    public void HideUI() {
      HideItems(true);
    }

    public void HideItem(IVSDependentUI item, bool clear) {
      if (item == null || !Items.Contains(item))
        return;
      // The item is unregistered before it is hidden; the remembered window is reset only when
      // closing removes the last item.
      Items.Remove(item);
      if (item is HintWindowBase)
        CodeRush.Hints.HideHint((HintWindowBase)item);
      else
        item.Hide();
      if (!clear)
        return;
      
      item.Close();
      if (_Items.Count == 0)
        _ActiveDteWindow = null; 
    }
    public void Clear() {
      // Closes the items without hiding them first, unlike HideUI.
      foreach (IVSDependentUI item in Items)
        item.Close();
      Items.Clear();
      _ActiveDteWindow = null; 
    }
    public void Stop() {
      UnHandleEvents(); 
    }
    private void EventNexus_ModalDialogActivated(EventArgs ea) {
      HideItems(false);
    }
    private void EventNexus_WindowActivated(Window gotFocusWindow, Window lostFocusWindow) {
      ChangeUIVisibility(gotFocusWindow); 
    }
    private void EventNexus_TextViewActivated(TextViewEventArgs ea) {
      // Showing the items can take focus from the text view, so focus is given back if the view
      // had it before.
      bool originFocused = ea.TextView != null && ea.TextView.IsFocused; 
      _ActiveDteWindow = CodeRush.Windows.Active;
      ShowItems(_ActiveDteWindow);
      if (originFocused && !ea.TextView.IsFocused)
        ea.TextView.SetFocus(); 
    }
    private void EventNexus_TextViewDeactivated(TextViewEventArgs ea) {
      ChangeUIVisibility(null); 
    }
    private void EventNexus_VisualStudioDeactivated() {
      HideItems(false); 
    }
  }
}
