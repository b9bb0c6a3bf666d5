/*
 * Hosts WPF controls inside a Visual Studio tool window pane and routes keyboard messages before
 * the shell acts on them. The constructor makes one ToolWindowShim the pane content, and
 * AddControl and RemoveControl forward to it. PreProcessMessage checks each message in a fixed
 * order. Ctrl+Tab is passed on unhandled, Ctrl+F goes to the overridable hook pair, and then the
 * base pane gets it. Keyboard messages the base leaves unhandled are finally offered to the shim's
 * WPF input sink as accelerators.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows {
  public class DxToolWindow : ToolWindowPane {
    const int WM_KEYDOWN = 0x0100;
    const int WM_KEYUP = 0x0101;
    const int WM_SYSKEYDOWN = 0x0104;
    const int WM_SYSKEYUP = 0x0105;
    const int VK_SHIFT = 0x10;
    const int VK_CONTROL = 0x11;

    /// <summary>
    /// Single content root of the pane. Its PresentationSource is the keyboard sink that
    /// ProcessWPFMessage uses.
    /// </summary>
    ToolWindowShim shim;

    public DxToolWindow()
      : base(null) {

      this.BitmapResourceID = 301;
      this.BitmapIndex = 0;

      shim = new ToolWindowShim();
      this.Content = shim;
    }

    void TrackEventToolWindowCreated() {
      try {
        // base.GetType() still returns the runtime type, so a derived window reports as Created_
        // followed by the derived class name.
        string windowType = base.GetType().Name;
        if (string.IsNullOrEmpty(windowType))
          windowType = "Unknown";
        EventTracker.SendWindows(string.Format("Created_{0}", windowType));
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    bool IsCtrlDown() {
      // returns the state of the CTRL key

      return NativeMethods.GetKeyState(VK_CONTROL) < 0;

      // The high-order bit is 1 if the key is down; otherwise, it is 0
      // The low-order bit is 1 if the key is toggled; otherwise, it is 0.
      // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/base/getkeystate.asp
    }
    bool IsShiftDown() {
      // returns the state of the SHIFT key

      return NativeMethods.GetKeyState(VK_SHIFT) < 0;

      // The high-order bit is 1 if the key is down; otherwise, it is 0
      // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/base/getkeystate.asp
    }
    /// <summary>
    /// True only for a WM_KEYDOWN whose wParam is 9 while Ctrl is held. Key-up and system-key
    /// messages give false, and an exception from reading the key state is logged and treated as
    /// false.
    /// </summary>
    bool IsCtrlTabKeyDown(ref System.Windows.Forms.Message m) {
      if (m.Msg == WM_KEYDOWN) {
        try {
          bool isCtrlDown = IsCtrlDown();
          if (m.WParam == (IntPtr)9 &
             isCtrlDown) {
            // Ignore Ctrl+Tab
            return true;
          }
        }
        catch (System.Exception ex) {
          Log.SendException(ex);
        }
      }
      return false;
    }
    /// <summary>
    /// Same test as IsCtrlTabKeyDown, but it also requires Shift to be released, so Ctrl+Shift with
    /// key code 70 is not claimed.
    /// </summary>
    bool IsCtrlFKeyDown(ref System.Windows.Forms.Message m) {
      if (m.Msg == WM_KEYDOWN) {
        try {
          bool isCtrlDown = IsCtrlDown();
          bool isShiftDown = IsShiftDown();
          if (m.WParam == (IntPtr)70 &
             isCtrlDown &
               !isShiftDown) {
            return true;
          }
        }
        catch (System.Exception ex) {
          Log.SendException(ex);
        }
      }
      return false;
    }
    bool IsKeyboardMessage(MSG msg) {
      return ((msg.message == WM_KEYDOWN) ||
        (msg.message == WM_KEYUP) ||
        (msg.message == WM_SYSKEYDOWN) ||
        (msg.message == WM_SYSKEYUP));
    }
    /// <summary>
    /// Copies the WinForms Message into an interop MSG for WPF, and non-keyboard messages return
    /// false. If the shim has no PresentationSource yet, the as-cast yields null and the resulting
    /// exception is swallowed, so the message is reported as unhandled.
    /// </summary>
    private bool ProcessWPFMessage(ref System.Windows.Forms.Message m) {
      try {
        MSG msg = new MSG();
        msg.hwnd = m.HWnd;
        msg.message = m.Msg;
        msg.lParam = m.LParam;
        msg.wParam = m.WParam;

        if (IsKeyboardMessage(msg))
          return (PresentationSource.FromDependencyObject(shim) as IKeyboardInputSink).TranslateAccelerator(ref msg, Keyboard.Modifiers);
      }
      catch {
      }
      return false;
    }

    /// <summary>
    /// Returning false for Ctrl+Tab first keeps both the base pane and the WPF accelerators from
    /// consuming it. The Ctrl+F hook runs before base, so a derived window can claim that key
    /// first.
    /// </summary>
    protected override bool PreProcessMessage(ref Message m) {
      if (IsCtrlTabKeyDown(ref m))
        return false;
      if (CanHandleCtrlFKeyDown() && IsCtrlFKeyDown(ref m))
        return HandleCtrlFKeyDown();
      if (base.PreProcessMessage(ref m))
        return true;
      // When the WPF control is loaded on the DXWindow, Ctrl+Y, for instance do not work.
      // The code below allows WPF accelerators to receive the keyboeard messages.
      return ProcessWPFMessage(ref m);
    }
    /// <summary>
    /// Override together with HandleCtrlFKeyDown. With the default false, Ctrl+F falls through to
    /// the base pane like any other key.
    /// </summary>
    protected virtual bool CanHandleCtrlFKeyDown() {
      return false;
    }
    /// <summary>
    /// Its result becomes PreProcessMessage's result. Returning false therefore leaves Ctrl+F
    /// unhandled without trying base or WPF processing.
    /// </summary>
    protected virtual bool HandleCtrlFKeyDown() {
      return false;
    }

    public void AddControl(System.Windows.Controls.Control control) {
      if (shim != null) {
        control.UseLayoutRounding = true;
        shim.AddControl(control);
      }
    }
    public void RemoveControl(System.Windows.Controls.Control control) {
      if (shim != null) {
        shim.RemoveControl(control);
      }
    }
    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();
      TrackEventToolWindowCreated();
    }
  }
}
