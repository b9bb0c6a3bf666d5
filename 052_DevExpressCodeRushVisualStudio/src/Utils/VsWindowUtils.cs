/*
 * Static helpers that bridge the Visual Studio shell's COM interfaces and the EnvDTE automation
 * model. Lookups chain: a text view yields its frame, a frame yields view interfaces or its DTE
 * window, and a DTE window yields its document, HTML window or kind checks. Window kinds are found
 * through the DTE Windows collection by GUID strings in braced form. Two switches map vsWindowType
 * to and from the package's own WindowType enum. Most lookups return null or false on failure, but
 * the reverse type conversion throws.
 */
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualStudio.Utils {
  public static class VsWindowUtils {
    /// <summary>
    /// Returns null when the view has no frame. Otherwise it asks the frame's view object for
    /// IVsCodeWindow by its interface GUID and converts the returned pointer through MarshalEx.
    /// </summary>
    public static IVsCodeWindow GetCodeWindowFromView(IVsTextView view) {
      IVsWindowFrame frame = GetWindowFrameFromView(view);
      if (frame == null)
        return null;

      Guid gd = typeof(IVsCodeWindow).GUID;
      IntPtr ptr;
      frame.QueryViewInterface(ref gd, out ptr);
      return CodeRush.Platform.MarshalEx.GetObjectForIUnknownAndRelease<IVsCodeWindow>(ptr);
    }
    public static IVsWindowFrame GetWindowFrameFromView(IVsTextView view) {
      object windowFrame;
      // A failed HRESULT gives null. A frame object that is not an IVsWindowFrame also gives null,
      // through the as-cast.
      if (CodeRush.Win32.HResult.Failed((view as IVsTextViewEx).GetWindowFrame(out windowFrame)))
        return null;

      return windowFrame as IVsWindowFrame;
    }
    /// <summary>
    /// Same interface query as GetCodeWindowFromView, but for IVsToolboxUser and starting from a
    /// frame the caller already has, so frame must not be null.
    /// </summary>
    public static IVsToolboxUser GetToolboxUser(IVsWindowFrame frame) {
      Guid gd = typeof(IVsToolboxUser).GUID;
      IntPtr ptr;
      frame.QueryViewInterface(ref gd, out ptr);
      return CodeRush.Platform.MarshalEx.GetObjectForIUnknownAndRelease<IVsToolboxUser>(ptr);
    }
    public static IVsToolboxUser GetToolboxUser(IVsTextView view) {
      IVsWindowFrame frame = GetWindowFrameFromView(view);
      if (frame == null)
        return null;
      return GetToolboxUser(frame);
    }
    /// <summary>
    /// Passes only the whf_frameonly flag to FindToolWindow and returns the out frame as is,
    /// without checking the HRESULT. The local copy g exists because the GUID is passed by ref.
    /// </summary>
    public static IVsWindowFrame GetWindowFrameFromGuid(Guid guid) {
      const uint whf_frameonly = 0x01000000;
      uint findFlags = whf_frameonly;
      IVsUIShell shell = ServiceProvider.GlobalProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
      IVsWindowFrame frame;
      Guid g = guid;
      shell.FindToolWindow(findFlags, ref g, out frame);
      return frame;
    }
    /// <summary>
    /// A null window, or a null or empty ObjectKind, gives null. Otherwise ObjectKind is parsed as
    /// a GUID, and new Guid throws FormatException for text that is not a GUID.
    /// </summary>
    public static IVsWindowFrame GetWindowFrameFromWindow(EnvDTE.Window window) {
      if (window == null)
        return null;
      if (window.ObjectKind == null || window.ObjectKind == string.Empty)
        return null;
      return GetWindowFrameFromGuid(new Guid(window.ObjectKind));
    }
    public static EnvDTE.Window GetWindowFromWindowFrame(IVsWindowFrame frame) {
      if (frame == null)
        return null;
      // Reads the frame's DocView property and returns it only when that object is an
      // EnvDTE.Window, so any other view object gives null.
      const int VSFPROPID_DocView = -5003;
      object obj;
      frame.GetProperty(VSFPROPID_DocView, out obj);
      return obj as EnvDTE.Window;
    }
    public static EnvDTE.Document GetDocumentFromWindow(EnvDTE.Window window) {
      if (window == null)
        return null;
      return window.Document;
    }
    /// <summary>
    /// Every exception from reading Window.Object is swallowed, so IsCodeWindow, IsDesigner and the
    /// HTML checks simply see null.
    /// </summary>
    public static object GetObjectFromWindow(EnvDTE.Window window) {
      try {
        if (window == null)
          return null;
        return window.Object;
      } catch {
        return null;
      }
    }
    public static EnvDTE.HTMLWindow GetHtmlWindowFromWindow(EnvDTE.Window window) {
      return GetObjectFromWindow(window) as EnvDTE.HTMLWindow;
    }
    /// <summary>
    /// Both active-frame getters read a current selection element from IVsMonitorSelection. This
    /// one asks for SEID_WindowFrame, and GetActiveDocumentFrame asks for SEID_DocumentFrame.
    /// </summary>
    public static IVsWindowFrame GetActiveWindowFrame() {
      IVsMonitorSelection selection = ServiceProvider.GlobalProvider.GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
      object varCurrFrame;
      selection.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_WindowFrame, out varCurrFrame);
      return varCurrFrame as IVsWindowFrame;
    }
    public static IVsWindowFrame GetActiveDocumentFrame() {
      IVsMonitorSelection selection = ServiceProvider.GlobalProvider.GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
      object varCurrFrame;
      selection.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_DocumentFrame, out varCurrFrame);
      return varCurrFrame as IVsWindowFrame;
    }
    public static EnvDTE.Window GetActiveEnvDTEWindow() {
      return GetWindowFromWindowFrame(GetActiveWindowFrame());
    }
    public static EnvDTE.Window GetActiveEnvDTEDocumentWindow() {
      return GetWindowFromWindowFrame(GetActiveDocumentFrame());
    }
    /// <summary>
    /// Reads DTE ActiveWindow instead of the selection service. When there is no active window, the
    /// result is WindowType.Unknown.
    /// </summary>
    public static CodeAnalysis.Workspaces.WindowType GetActiveWindowType() {
      var window = ((EnvDTE._DTE)EnvDTEUtils.ApplicationObject).ActiveWindow;
      if (window != null)
        return ConvertWindowType(window.Type);
      return CodeAnalysis.Workspaces.WindowType.Unknown;
    }
    /// <summary>
    /// Extension method that maps each listed vsWindowType member to the WindowType of the same
    /// name. Any unlisted value maps to Unknown rather than throwing.
    /// </summary>
    public static DevExpress.CodeAnalysis.Workspaces.WindowType ConvertWindowType(this EnvDTE.vsWindowType windowType) {
      switch (windowType) {
        case EnvDTE.vsWindowType.vsWindowTypeAutos:
          return CodeAnalysis.Workspaces.WindowType.Autos;
        case EnvDTE.vsWindowType.vsWindowTypeBrowser:
          return CodeAnalysis.Workspaces.WindowType.Browser;
        case EnvDTE.vsWindowType.vsWindowTypeCallStack:
          return CodeAnalysis.Workspaces.WindowType.CallStack;
        case EnvDTE.vsWindowType.vsWindowTypeCodeWindow:
          return CodeAnalysis.Workspaces.WindowType.CodeWindow;
        case EnvDTE.vsWindowType.vsWindowTypeColorPalette:
          return CodeAnalysis.Workspaces.WindowType.ColorPalette;
        case EnvDTE.vsWindowType.vsWindowTypeDesigner:
          return CodeAnalysis.Workspaces.WindowType.Designer;
        case EnvDTE.vsWindowType.vsWindowTypeDocument:
          return CodeAnalysis.Workspaces.WindowType.Document;
        case EnvDTE.vsWindowType.vsWindowTypeDocumentOutline:
          return CodeAnalysis.Workspaces.WindowType.DocumentOutline;
        case EnvDTE.vsWindowType.vsWindowTypeFind:
          return CodeAnalysis.Workspaces.WindowType.Find;
        case EnvDTE.vsWindowType.vsWindowTypeFindReplace:
          return CodeAnalysis.Workspaces.WindowType.FindReplace;
        case EnvDTE.vsWindowType.vsWindowTypeImmediate:
          return CodeAnalysis.Workspaces.WindowType.Immediate;
        case EnvDTE.vsWindowType.vsWindowTypeLinkedWindowFrame:
          return CodeAnalysis.Workspaces.WindowType.LinkedWindowFrame;
        case EnvDTE.vsWindowType.vsWindowTypeLocals:
          return CodeAnalysis.Workspaces.WindowType.Locals;
        case EnvDTE.vsWindowType.vsWindowTypeMainWindow:
          return CodeAnalysis.Workspaces.WindowType.MainWindow;
        case EnvDTE.vsWindowType.vsWindowTypeOutput:
          return CodeAnalysis.Workspaces.WindowType.Output;
        case EnvDTE.vsWindowType.vsWindowTypePreview:
          return CodeAnalysis.Workspaces.WindowType.Preview;
        case EnvDTE.vsWindowType.vsWindowTypeProperties:
          return CodeAnalysis.Workspaces.WindowType.Properties;
        case EnvDTE.vsWindowType.vsWindowTypeRunningDocuments:
          return CodeAnalysis.Workspaces.WindowType.RunningDocuments;
        case EnvDTE.vsWindowType.vsWindowTypeSolutionExplorer:
          return CodeAnalysis.Workspaces.WindowType.SolutionExplorer;
        case EnvDTE.vsWindowType.vsWindowTypeTaskList:
          return CodeAnalysis.Workspaces.WindowType.TaskList;
        case EnvDTE.vsWindowType.vsWindowTypeThreads:
          return CodeAnalysis.Workspaces.WindowType.Threads;
        case EnvDTE.vsWindowType.vsWindowTypeToolbox:
          return CodeAnalysis.Workspaces.WindowType.Toolbox;
        case EnvDTE.vsWindowType.vsWindowTypeToolWindow:
          return CodeAnalysis.Workspaces.WindowType.ToolWindow;
        case EnvDTE.vsWindowType.vsWindowTypeWatch:
          return CodeAnalysis.Workspaces.WindowType.Watch;
        default:
          return CodeAnalysis.Workspaces.WindowType.Unknown;
      }
    }
    /// <summary>
    /// Inverse of the extension above, where Unknown or any unlisted value throws
    /// InvalidOperationException. For example, an unlisted vsWindowType becomes Unknown going
    /// forward and then throws on the way back.
    /// </summary>
    public static EnvDTE.vsWindowType ConvertWindowType(CodeAnalysis.Workspaces.WindowType windowType) {
      switch (windowType) {
        case CodeAnalysis.Workspaces.WindowType.Autos:
          return EnvDTE.vsWindowType.vsWindowTypeAutos;
        case CodeAnalysis.Workspaces.WindowType.Browser:
          return EnvDTE.vsWindowType.vsWindowTypeBrowser;
        case CodeAnalysis.Workspaces.WindowType.CallStack:
          return EnvDTE.vsWindowType.vsWindowTypeCallStack;
        case CodeAnalysis.Workspaces.WindowType.CodeWindow:
          return EnvDTE.vsWindowType.vsWindowTypeCodeWindow;
        case CodeAnalysis.Workspaces.WindowType.ColorPalette:
          return EnvDTE.vsWindowType.vsWindowTypeColorPalette;
        case CodeAnalysis.Workspaces.WindowType.Designer:
          return EnvDTE.vsWindowType.vsWindowTypeDesigner;
        case CodeAnalysis.Workspaces.WindowType.Document:
          return EnvDTE.vsWindowType.vsWindowTypeDocument;
        case CodeAnalysis.Workspaces.WindowType.DocumentOutline:
          return EnvDTE.vsWindowType.vsWindowTypeDocumentOutline;
        case CodeAnalysis.Workspaces.WindowType.Find:
          return EnvDTE.vsWindowType.vsWindowTypeFind;
        case CodeAnalysis.Workspaces.WindowType.FindReplace:
          return EnvDTE.vsWindowType.vsWindowTypeFindReplace;
        case CodeAnalysis.Workspaces.WindowType.Immediate:
          return EnvDTE.vsWindowType.vsWindowTypeImmediate;
        case CodeAnalysis.Workspaces.WindowType.LinkedWindowFrame:
          return EnvDTE.vsWindowType.vsWindowTypeLinkedWindowFrame;
        case CodeAnalysis.Workspaces.WindowType.Locals:
          return EnvDTE.vsWindowType.vsWindowTypeLocals;
        case CodeAnalysis.Workspaces.WindowType.MainWindow:
          return EnvDTE.vsWindowType.vsWindowTypeMainWindow;
        case CodeAnalysis.Workspaces.WindowType.Output:
          return EnvDTE.vsWindowType.vsWindowTypeOutput;
        case CodeAnalysis.Workspaces.WindowType.Preview:
          return EnvDTE.vsWindowType.vsWindowTypePreview;
        case CodeAnalysis.Workspaces.WindowType.Properties:
          return EnvDTE.vsWindowType.vsWindowTypeProperties;
        case CodeAnalysis.Workspaces.WindowType.RunningDocuments:
          return EnvDTE.vsWindowType.vsWindowTypeRunningDocuments;
        case CodeAnalysis.Workspaces.WindowType.SolutionExplorer:
          return EnvDTE.vsWindowType.vsWindowTypeSolutionExplorer;
        case CodeAnalysis.Workspaces.WindowType.TaskList:
          return EnvDTE.vsWindowType.vsWindowTypeTaskList;
        case CodeAnalysis.Workspaces.WindowType.Threads:
          return EnvDTE.vsWindowType.vsWindowTypeThreads;
        case CodeAnalysis.Workspaces.WindowType.Toolbox:
          return EnvDTE.vsWindowType.vsWindowTypeToolbox;
        case CodeAnalysis.Workspaces.WindowType.ToolWindow:
          return EnvDTE.vsWindowType.vsWindowTypeToolWindow;
        case CodeAnalysis.Workspaces.WindowType.Watch:
          return EnvDTE.vsWindowType.vsWindowTypeWatch;
        default:
          throw new System.InvalidOperationException("Cannot convert WindowType.Unknown to a vsWindowType enum.");
      }
    }
    /// <summary>
    /// Looks up the window whose object kind is the fixed GUID string and casts its Object to
    /// EnvDTE.ToolBox. Unlike Get, no exception from the lookup or the cast is caught here.
    /// </summary>
    public static EnvDTE.ToolBox GetToolbox() {
      return (EnvDTE.ToolBox)((EnvDTE._DTE)EnvDTEUtils.ApplicationObject).Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object;
    }
    /// <summary>
    /// The exception from Windows.Item is logged with the requested GUID, and null is returned.
    /// Activate, GetWindow and ShowWindow all depend on that null.
    /// </summary>
    public static EnvDTE.Window Get(string windowObjectKindGuid) {
      try {
        return ((EnvDTE._DTE)EnvDTEUtils.ApplicationObject).Windows.Item(windowObjectKindGuid);
      } catch (Exception ex) {
        Log.SendException(string.Format("Exception raised while trying to get window, {0}", windowObjectKindGuid), ex);
        return null;
      }
    }
    public static void Activate(string windowObjectKindGuid) {
      EnvDTE.Window window = Get(windowObjectKindGuid);
      if (window != null)
        window.Activate();
    }
    public static EnvDTE.Window GetWindow(string guid) {
      return Get(guid);
    }
    /// <summary>
    /// Format "B" gives 32 hex digits in hyphenated groups inside braces, which is the string form
    /// Get passes to Windows.Item.
    /// </summary>
    public static EnvDTE.Window GetWindow(Guid guid) {
      return Get(guid.ToString("B"));
    }
    /// <summary>
    /// Type.GUID returns the GuidAttribute value when the type declares one.
    /// </summary>
    public static EnvDTE.Window GetWindow(Type type) {
      return Get(type.GUID.ToString("B"));
    }
    public static bool IsCodeWindow(EnvDTE.Window window) {
      var value = GetObjectFromWindow(window);
      if (value == null)
        return false;
      return value is EnvDTE.TextWindow;
    }
    /// <summary>
    /// Extension method that checks the runtime type of Window.Object for the IDesignerHost
    /// interface by its full name through reflection.
    /// </summary>
    public static bool IsDesigner(this EnvDTE.Window window) {
      var value = GetObjectFromWindow(window);
      if (value == null)
        return false;
      return (value.GetType().GetInterface(typeof(System.ComponentModel.Design.IDesignerHost).FullName) != null);
    }
    public static bool IsHTMLWindow(EnvDTE.Window window) {
      return GetHtmlWindowFromWindow(window) != null;
    }
    /// <summary>
    /// Both HTML tab checks need an HTMLWindow first and then compare CurrentTab, so a non-HTML
    /// window gives false for both.
    /// </summary>
    public static bool IsHTMLCodeWindow(EnvDTE.Window window) {
      var html = GetHtmlWindowFromWindow(window);
      if (html == null)
        return false;
      return html.CurrentTab == EnvDTE.vsHTMLTabs.vsHTMLTabsSource;
    }
    public static bool IsHTMLDesigner(EnvDTE.Window window) {
      var html = GetHtmlWindowFromWindow(window);
      if (html == null)
        return false;
      return html.CurrentTab == EnvDTE.vsHTMLTabs.vsHTMLTabsDesign;
    }
    /// <summary>
    /// Returns null when the window kind is not found. Visible is set only when it is false, and
    /// every window that is found is activated.
    /// </summary>
    public static EnvDTE.Window ShowWindow(string guid) {
      EnvDTE.Window window = Get(guid);
      if (window == null)
        return null;
      if (!window.Visible)
        window.Visible = true;
      window.Activate();
      return window;
    }
    public static EnvDTE.Window ShowWindow(Guid guid) {
      return ShowWindow(guid.ToString("B"));
    }
    public static EnvDTE.Window ShowWindow(Type type) {
      return ShowWindow(type.GUID.ToString("B"));
    }
    /// <summary>
    /// A nonzero HRESULT from GetWindowEnum gives an empty list. The loop asks Next for one frame
    /// at a time and stops at the first nonzero result, adding a frame only when Next returned 0
    /// with exactly one element. The list is filled completely before it is returned.
    /// </summary>
    public static IEnumerable<IVsWindowFrame> GetWindowFrames() {
      List<IVsWindowFrame> frames = new List<IVsWindowFrame>();
      IVsUIShell4 shell = (IVsUIShell4)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsUIShell));
      uint mask = 0x80000002;
      IEnumWindowFrames iEnumWindowFrames;
      if (shell.GetWindowEnum(mask, out iEnumWindowFrames) != 0)
        return frames;
      IVsWindowFrame[] windowFrames = new IVsWindowFrame[1];
      uint frameCount = 0;
      int result = 0;
      while (result == 0) {
        result = iEnumWindowFrames.Next(1, windowFrames, out frameCount);
        if (result == 0 && frameCount == 1)
          frames.Add(windowFrames[0]);
      }
      return frames;
    }
    /// <summary>
    /// Both filters are lazy iterators, so each enumeration calls GetWindowFrames again and sees
    /// the current frames.
    /// </summary>
    public static IEnumerable<IVsWindowFrame> GetVisibleWindowFrames() {
      foreach (var frame in GetWindowFrames()) {
        // IsVisible reports through its HRESULT, where 0 means visible.
        if (frame.IsVisible() == 0)
          yield return frame;
      }
    }
    public static IEnumerable<IVsWindowFrame> GetWindowFramesOnScreen() {
      foreach (var frame in GetWindowFrames()) {
        int onScreen;
        // IsOnScreen reports through its out value, where 1 means on screen, and its HRESULT is
        // not checked.
        frame.IsOnScreen(out onScreen);
        if (onScreen == 1)
          yield return frame;
      }
    }
  }
}
