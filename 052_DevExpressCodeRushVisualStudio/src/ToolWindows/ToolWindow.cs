/*
 * Wraps a WPF content type as a Visual Studio tool window that is created on first use. The
 * constructor reads the type's Guid and ToolWindowAttribute to set title, menu and startup
 * options; CreateMenuButton can then add a menu entry whose click calls Show. The first Show or
 * ShowNoActivate creates a DxToolWindow frame through the shell and takes its DTE Window. Only
 * then does it create the content, fill its MEF imports and host its control. Later calls reuse
 * the stored frame, and Dispose releases content, button, frame and window in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Extensions.Assemblies;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Menus;
using DevExpress.CodeRush.VisualStudio.Utils;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Wpf;

using EnvDTE;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using System.Linq;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows {
  public class ToolWindow : DisposableObject, IToolWindow {
    /// <summary>
    /// The size a frame is assumed to have before anyone resizes it; ShouldSetSize compares against
    /// it.
    /// </summary>
    private static readonly Size DefaultSize = new Size(200, 100);

    private const int DEFAULT_VS_WINDOW_WIDTH   = 200;
    private const int DEFAULT_VS_WINDOW_HEIGHT  = 100;

    private Type    _Type;
    private Guid    _Guid;
    private string  _SubMenu;
    private string  _Title;
    private Window  _VsWindow;
    private IVsWindowFrame _Frame;
    /// <summary>
    /// InitToolWindow overwrites this default and turns the flag off unless the attribute sets it.
    /// </summary>
    private bool    _AddMenuButton = true;
    private IToolWindowContent _Content;
    private IMenuButton _MenuButton;
    private bool _RestoreOnStartUp = true;
    /// <summary>
    /// Optional; when it is null, the content's imports are not filled.
    /// </summary>
    private ICompositionServiceProvider compositionServiceProvider;

    /// <summary>
    /// Throws only for a null type. Attribute problems are logged by InitToolWindow and leave
    /// default values.
    /// </summary>
    public ToolWindow(Type type, ICompositionServiceProvider compositionServiceProvider = null) {
      if(type == null)
        throw new ArgumentNullException("type");

      InitToolWindow(type);
      this.compositionServiceProvider = compositionServiceProvider;
    }

    /// <summary>
    /// A menu click shows and activates the window, creating it on first use.
    /// </summary>
    void ehMenuButton_Click(object sender, MenuButtonClickEventArgs e) {
      Log.SendInfo("ehMenuButton_Click");
      Show();
    }

    /// <summary>
    /// Starts from an empty title, no menu button, no submenu and no restore. A type without the
    /// attribute therefore still gives a usable but untitled window.
    /// </summary>
    private void InitToolWindow(Type type) {
      try {
        _Guid       = type.GUID;
        _Title      = "";
        _AddMenuButton = false;
        _SubMenu = "";
        _RestoreOnStartUp = false;

        // A GuidAttribute is optional and overrides type.GUID. A ToolWindowAttribute is required:
        // if it is missing, an exception is thrown into the catch below and the defaults stay.
        var guidAttribute = RetrieveAttribute(type, typeof(GuidAttribute), true) as GuidAttribute;
        
        if(guidAttribute != null)
          _Guid = new Guid(guidAttribute.Value);

        var toolWindowAttribute = RetrieveAttribute(type, typeof(ToolWindowAttribute), false) as ToolWindowAttribute;
        if(toolWindowAttribute != null) {
          _Title      = toolWindowAttribute.Title;
          _AddMenuButton = toolWindowAttribute.AddMenuButton;
          _SubMenu = toolWindowAttribute.SubMenu;
          _RestoreOnStartUp = toolWindowAttribute.RestoreOnStartUp;
          this.HostId = toolWindowAttribute.HostId;
        }
      }
      catch(Exception ex) {
        Log.SendException("Cannot create ToolWindow from System.Type.", ex);
      }
      // Assigned outside the try, so Type is set even when reading the attributes failed.
      _Type = type;
    }

    /// <summary>
    /// Converts the content's WPF bitmap to a GDI bitmap for the menu button. Returns null when
    /// there is no content or no image.
    /// </summary>
    private TransparentBitmap GetWindowImage(IToolWindowContent content) {
      if(content == null)
        return null;
      var bitmapSource = content.WindowBitmap;
      if(bitmapSource == null)
        return null;
      return new TransparentBitmap(ImageHelper.BitmapSourceToBitmap(bitmapSource));
    }

    /// <summary>
    /// Resizes only docked or floating frames that are still at the 200 by 100 default, so a size
    /// already set by the user or the shell is kept. Frames with no mode, or shown as MDI document
    /// children, are skipped.
    /// </summary>
    private static bool ShouldSetSize(IVsWindowFrame frame) {
      var frameMode = WindowFrameUtils.GetFrameMode(frame);
      if (frameMode == FrameMode.None || frameMode == FrameMode.MdiChild)
        return false;
      return WindowFrameUtils.GetSize(frame) == DefaultSize;
    }

    /// <summary>
    /// The type needs a public parameterless constructor, and a type that does not implement
    /// IToolWindowContent gives null. Constructor exceptions are logged and rethrown to Show or
    /// ShowNoActivate, which log them again.
    /// </summary>
    private IToolWindowContent CreateToolWindowContent(Type type) {
      IToolWindowContent content;
      try {
        content = Activator.CreateInstance(type) as IToolWindowContent;
      } catch(System.Reflection.TargetInvocationException) {
        Log.SendError("There was a problem invoking the constructor for \"{0}\", the exception follows.", type.FullName);
        throw;
      }
      // MEF imports are filled once, after construction, so the content's constructor cannot use
      // them.
      if (compositionServiceProvider != null) {
        var container = compositionServiceProvider.GetCompositionService();
        if(container != null)
          container.SatisfyImportsOnce(content);
      }
      return content;
    }

    /// <summary>
    /// Asks the shell for instance 0 of the tool window with this guid, passing no flags. Returns
    /// null when the shell service is unavailable, otherwise whatever frame the shell reports.
    /// </summary>
    public static IVsWindowFrame FindToolWindowFrame(Guid guid) {
      int iInstance = 0;
      var uiShell = ServiceProvider.GlobalProvider.GetService(typeof(IVsUIShell)) as IVsUIShell;
      if (uiShell == null)
        return null;
      IVsWindowFrame windowFrame;
      uiShell.FindToolWindow((uint)iInstance, ref guid, out windowFrame);
      return windowFrame;
    }

    /// <summary>
    /// Creates instance 0 of a tool window for guid, attaches it to the pane and returns the pane
    /// with Frame set. Returns null if the shell is unavailable.
    /// </summary>
    public static T CreateToolWindowFrame<T>(Guid guid, string title, T instance = null) where T : ToolWindowPane, new() {
      int iInstance = 0;
      var twpObj = instance ?? new T();

      uint flags = (uint)__VSCREATETOOLWIN.CTW_fInitNew;

      Guid persistenceSlot = Guid.Empty;
      Guid clsidTool = twpObj.ToolClsid;
      IVsWindowPane windowPane = null;
      // When there is no tool CLSID, the pane itself is handed to the shell to host, instead of
      // the shell creating an object from the CLSID.
      if (clsidTool.CompareTo(Guid.Empty) == 0) {
        windowPane = twpObj.GetIVsWindowPane() as IVsWindowPane;
      }      

      var uiShell = ServiceProvider.GlobalProvider.GetService(typeof(IVsUIShell)) as IVsUIShell;
      if (uiShell == null)
        return null;
      var toolWindowGuid = guid;
      IVsWindowFrame frame;

      //Find existing window
      uiShell.FindToolWindow((uint)iInstance, ref toolWindowGuid, out frame);

      // An existing frame with the same guid is disposed, if it supports IDisposable, before a new
      // one is created.
      if(frame != null)
        (frame as IDisposable)?.Dispose();

      // A failing HRESULT becomes an exception here, which Show and ShowNoActivate log.
      ErrorHandler.ThrowOnFailure(uiShell.CreateToolWindow(flags, (uint)iInstance, windowPane,
        ref clsidTool, ref toolWindowGuid, ref persistenceSlot,
        null, title, null, out frame));
      twpObj.Frame = frame;
      return twpObj;          
    }

    private void CreateToolWindow(
      Type type,
      string title,
      Guid guid,
      out IToolWindowContent content,
      out Window window,
      out IVsWindowFrame frame) {
      // The outputs start as null, so an unavailable shell leaves the caller's fields null and the
      // next Show tries again.
      content = null;
      window = null;
      frame = null;

      var toolWindow = CreateToolWindowFrame<DxToolWindow>(guid, title);
      if (toolWindow == null)
        return;

      frame = toolWindow.Frame as IVsWindowFrame;
      // A missing frame is logged but does not stop the method; the window lookup and content
      // creation still run.
      if (frame == null)
        Log.SendWarning("Could not get IVsWindowFrame for this tool window.");

      // Get the Window that belongs to the frame.
      window = VsWindowUtils.GetWindowFromWindowFrame(frame);

      // The content must be created after the window; otherwise the GetObjectViaDTE() method will 
      // return null for the ToolWindow in the content's constructor.
      content = CreateToolWindowContent(type);
      if (content != null) {
        var control = content.Control;
        if (control != null) {
          // The control is hosted in the DxToolWindow pane, and UpdateWindowSize then fits the
          // window to it.
          toolWindow.AddControl(control);
        }
        UpdateWindowSize(window, frame, control);              
      }
    }

    /// <summary>
    /// Copies the control's actual size to the DTE window, dropping fractions. For example, 250.7
    /// by 120.4 becomes 250 by 120.
    /// </summary>
    private void UpdateWindowSize(Window window, IVsWindowFrame frame, System.Windows.Controls.UserControl toolWindowControl) {
      if (toolWindowControl == null)
        return;

      if (ShouldSetSize(frame)) {
        window.Width = (int)toolWindowControl.ActualWidth;
        window.Height = (int)toolWindowControl.ActualHeight;
      }
    }

    /// <summary>
    /// Exactly one attribute must be declared directly on the type, since inherited ones are not
    /// searched. Zero or several count as missing: that throws unless optional, in which case null
    /// is returned.
    /// </summary>
    private object RetrieveAttribute(Type type, Type attributeType, bool optional) {
      object[] attributes = type.GetCustomAttributes(attributeType, false);
      if(attributes == null || attributes.Length != 1) {
        if(!optional)
          throw new InvalidOperationException(string.Format("{0} does not have a {1}.", type.FullName, attributeType.FullName));
        return null;
      }
      return attributes[0];
    }

    /// <summary>
    /// Reuses a popup already found under the submenu name so several windows can share it, and
    /// otherwise adds one. Returns null when no submenu is configured.
    /// </summary>
    private IMenuPopup CreateSubMenu(IMenuContainer container) {
      if(string.IsNullOrEmpty(this._SubMenu))
        return null;

      IMenuPopup popup = container.Find(ControlType.Popup, this._SubMenu) as IMenuPopup;
      if(popup == null) {
        Log.SendInfo("lPopup == null");
        popup = container.AddPopup();
        popup.Caption = this._SubMenu;
        popup.Tag = _SubMenu;
      }
      return popup;
    }

    /// <summary>
    /// Each resource is released in its own try, so an ObjectDisposedException from one still lets
    /// the rest be released. Other exceptions propagate.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (!disposing)
        return;

      try {
        if (_Content != null) {
          (_Content as IDisposable)?.Dispose();
        }
      }
      catch (ObjectDisposedException ex) {
        Log.SendException(ex);
      }

      try {
        if (_MenuButton != null) {
          _MenuButton.Click -= new MenuButtonClickEventHandler(ehMenuButton_Click);
          _MenuButton.Delete();
          _MenuButton = null;
        }
      }
      catch (ObjectDisposedException ex) {
        Log.SendException(ex);
      }

      try {
        if (_Frame != null) {
          (_Frame as IDisposable)?.Dispose();
        }
      }
      catch (ObjectDisposedException ex) {
        Log.SendException(ex);
      }

      try {
        if (_VsWindow != null) {
          // Closes the window without prompting to save.
          _VsWindow.Close(vsSaveChanges.vsSaveChangesNo);
          _VsWindow = null;
        }
      }
      catch (ObjectDisposedException ex) {
        Log.SendException(ex);
      }
    }


    #region Public Methods
    internal IVsWindowFrame Frame {
      get { return _Frame; }
    }
    /// <summary>
    /// Order matters. First every window is shown without activation, creating frames as needed,
    /// which can cover what was visible. Then the frames captured beforehand are shown again, the
    /// previously active one last. Finally the windows recorded as on screen are shown again
    /// without activation.
    /// </summary>
    public static void ShowWindowsOnStartUp(IEnumerable<ToolWindowStartUpInfo> windowsInfo) {
      if (windowsInfo == null)
        return;

      // Copied to a list so the sequence is read once for counting and indexing; the final loop
      // reads windowsInfo itself again.
      var windowsList = new List<ToolWindowStartUpInfo>(windowsInfo);
      if (windowsList.Count == 0)
        return;

      // Captured before any window is shown, because showing windows changes which frames are
      // active and on screen.
      IVsWindowFrame activeWindowFrame = VsWindowUtils.GetActiveWindowFrame();
      var framesOnScreen = VsWindowUtils.GetWindowFramesOnScreen();

      int count = windowsList.Count;
      for (int i = 0; i < count; i++) {
        var item = windowsList[i];
        if (item == null || item.ToolWindow == null)
          continue;

        item.ToolWindow.ShowNoActivate();
      }
      foreach (var frame in framesOnScreen) {
        frame.Show();
      }
      if (activeWindowFrame != null) {
        activeWindowFrame.Show();
      }
      foreach (var windowInfo in windowsInfo) {
        if (windowInfo != null && windowInfo.IsOnScreen && windowInfo.ToolWindow != null) {
          windowInfo.ToolWindow.ShowNoActivate();
        }
      }
    }
    /// <summary>
    /// Only hides the DTE window; the frame and content remain, so Show reuses them.
    /// </summary>
    public void Hide() {
      if(_VsWindow != null)
        _VsWindow.Visible = false;
    }

    /// <summary>
    /// Activates the window, creating frame, window and content on the first call. Errors are
    /// logged, not thrown.
    /// </summary>
    public void Show() {
      Log.SendInfo("Show: \"{0}\"", _Title);
      try {
        if(_Frame != null)
          _Frame.Show();
        else {
          CreateToolWindow(Type, _Title, _Guid, out _Content, out _VsWindow, out _Frame);
          if(_Frame != null) {
            _Frame.Show();
          }
        }
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Works like Show but does not move focus to the window.
    /// </summary>
    public void ShowNoActivate() {
      Log.SendInfo("ShowNoActivate: \"{0}\"", _Title);
      try {
        if(_Frame != null) {
          _Frame.ShowNoActivate();
        }
        else {
          CreateToolWindow(Type, _Title, _Guid, out _Content, out _VsWindow, out _Frame);
          if(_Frame != null)
            _Frame.ShowNoActivate();
        }
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// False until the frame exists; after that, true only when the shell reports 1.
    /// </summary>
    public bool IsOnScreen() {
      if (_Frame == null)
        return false;

      int onScreen;
      _Frame.IsOnScreen(out onScreen);
      return onScreen == 1;
    }

    /// <summary>
    /// The menu button face changes only when the content supplies a non-empty, valid bitmap;
    /// otherwise the current face and style stay.
    /// </summary>
    public void UpdateButtonFace() {
      if(_Content == null)
        return;
      _Content.UpdateButtonFace();

      if (_MenuButton == null)
        return;
      var bitmap = GetWindowImage(_Content);
      if (bitmap != null && !bitmap.IsEmptyBitmap && bitmap.IsValidBitmap) {
        _MenuButton.Style = ButtonStyle.IconAndCaption;
        _MenuButton.SetFace(bitmap.Bitmap);
      }
    }

    /// <summary>
    /// A null container throws even when no button is configured. UpdateButtonFace does nothing
    /// here until the window has been shown, because content is created on first show.
    /// </summary>
    public void CreateMenuButton(IMenuContainer container) {
      if(container == null)
        throw new ArgumentNullException("container");
      if(!_AddMenuButton)
        return;

      IMenuPopup subMenu = CreateSubMenu(container);
      if(subMenu != null)
        container = subMenu;

      _MenuButton = container.AddButton();
      _MenuButton.Caption = _Title;
      UpdateButtonFace();
      Log.SendInfo("Subscribe to _MenuButton.Click");
      _MenuButton.Click += new MenuButtonClickEventHandler(ehMenuButton_Click);
    }
    public object GetContent() {
      return Content;
    }
    #endregion

    #region Public Properties
    public Guid Guid { get { return _Guid; } }
    public IMenuButton MenuButton { get { return _MenuButton; } }
    public IToolWindowContent Content { get { return _Content; } }
    public System.Windows.Controls.UserControl Control {
      get {
        if(_Content == null)
          return null;
        return _Content.Control;
      }
    }
    public string SubMenu { get { return _SubMenu; } }
    public string Title { get { return _Title; } }
    public bool AddMenuButton { get { return _AddMenuButton; } }
    public bool RestoreOnStartUp { get { return _RestoreOnStartUp; } }
    public Type Type { get { return _Type; } }

    /// <summary>
    /// Reads false until the window has been created. Setting true shows and activates the window,
    /// creating it if needed.
    /// </summary>
    public bool Visible {
      get {
        if(_VsWindow == null)
          return false;
        return _VsWindow.Visible;
      }
      set {
        if(value)
          Show();
        else
          Hide();
      }
    }
    public Window Window { get { return _VsWindow; } }
    /// <summary>
    /// Set only from ToolWindowAttribute, so it stays 0 without one.
    /// </summary>
    public uint HostId { get; private set; }
    #endregion
  }
}
