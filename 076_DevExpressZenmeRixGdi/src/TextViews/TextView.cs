/*
 * Wraps one Visual Studio text editor window so managed code can watch and change its input,
 * painting and geometry. The constructor subclasses the native window. From then on the pre and
 * post window-procedure handlers receive its messages and route them to On* methods. Those methods
 * fill reused event-argument objects, offer the event first to the tile or tile visual under the
 * mouse and then to EventNexus, and may cancel the editor's default handling. The class also
 * queues delegates and posts a private message to run them on the window's thread, caches font,
 * gutter and line metrics until they are invalidated, and draws text and highlights through the
 * painter's device context.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.TextViews;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Gdi.Adornments;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using SIZE = Microsoft.VisualStudio.OLE.Interop.SIZE;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Gdi.Margins;
using Log = DevExpress.CodeRush.Diagnostics.TextViews.Log;
using CodeCursor = DevExpress.ZenmeRix.Platform.Drawing.Cursor;
using CodeCursors = DevExpress.ZenmeRix.Platform.Drawing.Cursors;
using CodePoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using HResult = DevExpress.ZenmeRix.Win32.HResult;
using RECT = DevExpress.CodeRush.Win32.Structs.RECT;
using POINT = DevExpress.CodeRush.Win32.Structs.POINT;

#pragma warning disable 0618
namespace DevExpress.ZenmeRix.Gdi.TextViews {
  using CodeRush = DevExpress.CodeRush.Core.CodeRush;

  /// <summary>
  /// Represents a view of a document in a specific window.
  /// </summary>
  public class GdiTextView : TextView, IGdiTextView, IWin32Window, ISynchronizeInvoke, DevExpress.ZenmeRix.Platform.Drawing.IOverlayTextProvider {
  /// <summary>
  /// Message id obtained once per process by registering a fixed name; posting it to the view
  /// window makes the pre-window-proc drain the queued Invoke callbacks on the window's own thread.
  /// </summary>
  private static readonly WindowMessage WM_INVOKE;
  /// <summary>
  /// Locale-information selector that GetUnicodeChar passes to GetLocaleInfo to read the default
  /// ANSI code page of the keyboard layout.
  /// </summary>
  private const uint LocaleIDefaultAnsiCodePage = 0x1004;

  static GdiTextView() {
    // RegisterWindowMessage returns the same id for the same string everywhere in the session, so
    // every view instance shares this value.
    WM_INVOKE = (WindowMessage)NativeMethods.RegisterWindowMessage("ZenmeRix.TextView.Invoke");
  }
  /// <summary>
  /// Initializes a new instance of the TextView class.
  /// </summary>
  /// <param name="view">The view of the specified language for the specified Visual Studio IDE window.</param>
  public GdiTextView(IVsTextView view) : base(view) {
    // Holds the update regions captured in HandlePreWMPaint until HandlePostWMPaint pops and
    // paints them, so pre and post must stay paired per WM_PAINT.
    _PaintRegionStack = new Stack();
    // FIFO of InvokeCallbackEntry objects filled by MarshalledInvoke on any thread and drained on
    // the window thread; every access is locked on the queue itself.
    m_InvokeCallbackList = new Queue();

    _Handle = (HWND)view.GetWindowHandle();
    // May return null, in which case no messages are ever intercepted and every null check on
    // _SubClass below simply skips the hook work.
    _SubClass = WindowSubClassManager.GetSubClass((IntPtr)_Handle);
    // An empty handle counts as unfocused without asking the OS.
    _HasFocus = !_Handle.IsEmpty && NativeMethods.GetFocus() == _Handle;

    if (_SubClass != null) {
      // Handlers are attached before the subclass is enabled at the end of the constructor, so no
      // message is routed before the event-argument objects below exist.
      _SubClass.PreWindowProc += ehSubClass_PreWindowProc;
      _SubClass.PostWindowProc += ehSubClass_PostWindowProc;
    }
    _TileCollection = new TileCollection();
    _EditorCharacterTypingArgs = new EditorCharacterTypingEventArgs();
    _EditorCharacterTypedArgs = new EditorCharacterTypedEventArgs();
    _EditorScrolledArgs = new EditorScrolledEventArgs();
    _EditorSetCursorArgs = new EditorSetCursorEventArgs();

    // Starts the view in the "mouse outside" state so the first WM_MOUSEMOVE raises MouseEnter.
    ResetMouseMoveCoordinates();

    // Built once here and reused; OnMouseMove only refreshes its Window field before each
    // TrackMouseEvent call.
    _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
    _TrackMouseEventRequestArgs.Initialize();

    if (_SubClass != null)
      _SubClass.Enable();
    // The smart-tag monitor is cleared again in Dispose.
    SetVSSmartTagMonitor(new GdiVSSmartTagMonitor(this));
    RegisterMarginEngine();
  } // TextView
  #region Events
  // Support for Invoke
  private Stack _PaintRegionStack;
  /// <summary>
  /// Queue shared between callers of Invoke/BeginInvoke and the window thread.
  /// </summary>
  private Queue m_InvokeCallbackList;
  #endregion
  /// <summary>
  /// Installs a GDI margins engine globally only if none is registered yet, so the first view
  /// created wins and later views leave it as is.
  /// </summary>
  private void RegisterMarginEngine() {
    if (CodeRush.Margins.Engine != null)
      return;
    CodeRush.Margins.Engine = new GdiMarginsEngine();
  }
  /// <summary>
  /// Tears down in the reverse order of construction: the subclass is disabled before its handlers
  /// are detached so no message reaches a half-disposed view, then the painter, tiles and smart-tag
  /// monitor are released.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if (disposing) {
      if (_SubClass != null) {
        _SubClass.Disable();
        _SubClass.PreWindowProc -= ehSubClass_PreWindowProc;
        _SubClass.PostWindowProc -= ehSubClass_PostWindowProc;
        _SubClass = null;
      }
      if (_Painter != null)
        ((IDisposable)_Painter).Dispose();
      if (_TileCollection != null) {
        _TileCollection.Clear();
        _TileCollection = null;
      }
      _ActiveTile = null;
      SetVSSmartTagMonitor(null);
    }
    base.Dispose(disposing);
  }
  #region Private Methods
  /// <summary>
  /// Runs before the editor's own window procedure for each message. Setting cancelDefault to true
  /// stops the editor from handling it, which is how a handler that reports CancelDefault swallows
  /// input.
  /// </summary>
  private void ehSubClass_PreWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult, ref bool cancelDefault) {
    switch (message) {
      case WindowMessage.Paint:
        HandlePreWMPaint();
        break;
      // For WM_SETCURSOR the hit-test code and the triggering mouse message are packed in lparam;
      // HandleWMSetCursor unpacks them.
      case WindowMessage.SetCursor:
        if (HandleWMSetCursor(lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.MouseMove:
        if (HandleWMMouseMove(wparam, lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.Char: {
        if (HandlePreWMChar(wparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      }
      case WindowMessage.Size:
        HandleWMSize();
        break;
      case WindowMessage.LeftButtonDown:
      case WindowMessage.RightButtonDown:
      case WindowMessage.MiddleButtonDown:
      case WindowMessage.XButtonDown:
        if (HandleWMButtonDown(wparam, lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.LeftButtonDoubleClick:
      case WindowMessage.RightButtonDoubleClick:
      case WindowMessage.MiddleButtonDoubleClick:
      case WindowMessage.XButtonDoubleClick:
        if (HandleWMButtonDoubleClick(wparam, lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.LeftButtonUp:
      case WindowMessage.RightButtonUp:
      case WindowMessage.MiddleButtonUp:
      case WindowMessage.XButtonUp:
        if (HandleWMButtonUp(wparam, lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.MouseWheel:
        if (HandleWMMouseWheel(wparam, lparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      // Size is read back from the client rect and compared with the last seen size, so moves that
      // keep the size do not throw away cached size data or the painter's data.
      case WindowMessage.WindowPositionChanged: {
        RECT rect = NativeMethods.GetClientRect(_Handle);
        if (_OldHeight != rect.Height || _OldWidth != rect.Width) {
          _OldHeight = rect.Height;
          _OldWidth = rect.Width;
          InvalidateSizeData();
          Painter.InvalidateData();
        }
        break;
      }
      case WindowMessage.MouseHover:
        if (HandleWMMouseHover() == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.ImeChar:
        if (HandlePreWMImeChar(wparam) == MessageHandlingResult.CancelDefault)
          cancelDefault = true;
        break;
      case WindowMessage.MouseLeave:
        HandleWMMouseLeave();
        break;
    } // switch
    // Checked after the switch because WM_INVOKE is a registered message id known only at run time
    // and cannot be a case label; the message is always consumed so the editor never sees it.
    if (message == WM_INVOKE) {
      InvokeMarshalledCallbacks();
      cancelDefault = true;
    }
  } // ehSubClass_PreWindowProc
  /// <summary>
  /// Runs after the editor's window procedure: painting overlays on top of what the editor drew,
  /// and raising "typed" events once the character is already in the buffer.
  /// </summary>
  private void ehSubClass_PostWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam,
    ref IntPtr lresult) {
    switch (message) {
      case WindowMessage.Paint:
        HandlePostWMPaint();
        break;
      case WindowMessage.Char:
        HandlePostWMChar(wparam);
        break;
      case WindowMessage.ImeChar:
        HandlePostWMImeChar(wparam);
        break;
    }
  } // ehSubClass_PostWindowProc
  /// <summary>
  /// Walks up the parent chain until a window of class DockingView is found; returns IntPtr.Zero
  /// when no ancestor has that class.
  /// </summary>
  private IntPtr GetDockingView(IntPtr handle) {
    while (handle != IntPtr.Zero && NativeMethods.GetClassName(handle) != "DockingView")
      handle = NativeMethods.GetParent(handle);
    return handle;
  }
  /// <summary>
  /// Treats the view as hidden when it has no DockingView ancestor, or when the windows stacked
  /// above that docking view cover its whole rectangle. Starting from the top child of the docking
  /// view's parent, each sibling's rectangle is subtracted in z-order until the docking view itself
  /// is reached; an empty remainder means fully covered.
  /// </summary>
  private bool IsHidden() {
    IntPtr dockingView = GetDockingView(Handle);
    if (dockingView == IntPtr.Zero)
      return true;
    RECT dockingViewRect = NativeMethods.GetWindowRect(dockingView);
    IntPtr hWnd = NativeMethods.GetTopWindow(new IntPtr(NativeMethods.GetWindowLong(dockingView, WindowFieldOffset.HwndParent)));
    while (hWnd != dockingView && hWnd != IntPtr.Zero) {
      RECT rect = RECT.Empty;
      // Windows whose rectangle cannot be read are skipped rather than ending the scan.
      if (NativeMethods.GetWindowRect(hWnd, ref rect)) {
        dockingViewRect = NativeMethods.SubtractRect(dockingViewRect, rect);
        if (NativeMethods.IsRectEmpty(ref dockingViewRect))
          return true;
      }
      hWnd = NativeMethods.GetWindow(hWnd, WindowRelationship.Below);
    }
    return false;
  }
  /// <summary>
  /// Captures the pending update region before the editor paints, lets the painter shrink or adjust
  /// a copy of it, then validates everything else so the editor only repaints the painter's clip
  /// area.
  /// </summary>
  private void HandlePreWMPaint() {
    if (IsHidden())
      return;
    // Logged because the region stack assumes one pre/post pair per message; a re-entrant WM_PAINT
    // pushes a second region before the first is popped.
    if (Painter.IsValidatingClipRegion || Painter.IsPainting)
      Log.SendStackTrace(ImageTypeClass.Warning, "A WM_PAINT message has been fired for a text view while it was already handling a previous WM_PAINT message.");

    HRGN hRgnPaint = NativeMethods.GetUpdateRgn(this);
    // Ownership of hRgnPaint passes to the stack; HandlePostWMPaint deletes it after painting.
    _PaintRegionStack.Push(hRgnPaint);
    HRGN hRgnClip = HRGN.CreateEmpty();
    NativeMethods.CombineRgn(hRgnClip, hRgnPaint, HRGN.Empty, RegionCombineMode.Copy);
    HRGN hRgnClient = NativeMethods.CreateRectRgn(_Handle.ClientRect);
    try {
      try {
        // A throwing painter is only logged, so the region is still validated and the temporary
        // regions below are still freed.
        Painter.DoValidateClipRegion(hRgnClip);
      } catch (Exception exDoValClipRegion) {
        Log.SendException("Exception in call to Painter.DoValidateClipRegion(...);", exDoValClipRegion);
      }
      // XOR with the full client region leaves the client area outside the clip; validating that
      // part removes it from the update region the editor will paint.
      NativeMethods.CombineRgn(hRgnClip, hRgnClip, hRgnClient, RegionCombineMode.Xor);
      NativeMethods.ValidateRgn(this, hRgnClip);
    } finally {
      NativeMethods.DeleteObject((IntPtr)hRgnClip);
      NativeMethods.DeleteObject((IntPtr)hRgnClient);
    }
  } // HandlePreWMPaint
  /// <summary>
  /// Pops the region saved by HandlePreWMPaint and draws the overlays into it after the editor has
  /// painted. An empty stack means no matching pre-paint ran, so nothing is drawn.
  /// </summary>
  private void HandlePostWMPaint() {
    if (IsHidden())
      return;
    if (_PaintRegionStack.Count == 0) {
      Log.SendError("PaintRegionStack is empty.");
      return;
    }
    HRGN paintRegion = (HRGN)_PaintRegionStack.Pop();
    try {
      Painter.DoPaint(paintRegion);
    } catch (Exception exDoPaint) {
      Log.SendException("Exception in call to Painter.DoPaint(...);", exDoPaint);
    } finally {
      // The region is deleted even when DoPaint throws, so each pushed region is freed exactly
      // once.
      NativeMethods.DeleteObject((IntPtr)paintRegion);
    }
    // Scroll distance is cleared after each completed paint.
    LastVertPixelsScrolled = 0;
  } // HandlePostWMPaint
  /// <summary>
  /// Characters with a non-zero high byte are already Unicode and pass through unchanged. A
  /// single-byte value is decoded with the default ANSI code page of the current keyboard layout's
  /// language. Any failure is logged and the input character is returned unchanged.
  /// </summary>
  private char GetUnicodeChar(char ch) {
    // Convert an alt-char translated from 0xA0-0xFF to a unicode character and return that instead
    if ((ch & 0xFF00) != 0)
      return ch;
    try {
      byte[] chBytes = { (byte) ch, 0 };
      StringBuilder charCode = new StringBuilder();
      // The low word of the keyboard layout handle is the language id; MAKELCID turns it into a
      // locale id with default sort order.
      uint currentKeyBoardLayout = NativeMethods.MAKELCID((ushort)(NativeMethods.GetKeyboardLayout(0).ToInt32() & 0xFFFF), 0);
      StringBuilder buffer =  new StringBuilder();
      NativeMethods.GetLocaleInfo(currentKeyBoardLayout, LocaleIDefaultAnsiCodePage, buffer, 6);
      // Converts exactly one byte into one UTF-16 unit; chBytes carries a trailing zero but only
      // its first byte is read.
      NativeMethods.MultiByteToWideChar(Convert.ToUInt32(buffer.ToString()), 0, chBytes, 1, charCode, 1);
      ch = charCode[0];
    } catch (Exception ex) {
      Log.SendException(ex);
    }
    return ch;
  } // GetUnicodeChar
  /// <summary>
  /// A cancelled WM_CHAR also raises EditorCharacterCancelled so listeners know the typed character
  /// never reached the buffer.
  /// </summary>
  private MessageHandlingResult HandlePreWMChar(IntPtr wparam) {
    char ch = (char)wparam.ToInt32();
    ch = GetUnicodeChar(ch);
    if (OnCharacterTyping(ch)) {
      DevExpress.CodeRush.Core.EventNexus.OnEditorCharacterCancelled(new EditorCharacterCancelledEventArgs(this));
      return MessageHandlingResult.CancelDefault;
    }
    return MessageHandlingResult.DoDefault;
  } // HandleWMChar
  private void HandlePostWMChar(IntPtr wparam) {
    char ch = (char)wparam.ToInt32();
    ch = GetUnicodeChar(ch);
    OnCharacterTyped(ch);
  } // HandlePostWMChar
  /// <summary>
  /// IME characters go through the same typing event as WM_CHAR, and a cancel here also stops the
  /// editor from inserting the character.
  /// </summary>
  private MessageHandlingResult HandlePreWMImeChar(IntPtr wparam) {
    char ch = (char)wparam.ToInt32();
    ch = GetUnicodeChar(ch);
    if (OnCharacterTyping(ch))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMImeChar
  private void HandlePostWMImeChar(IntPtr wparam) {
    char ch = (char)wparam.ToInt32();
    ch = GetUnicodeChar(ch);
    OnCharacterTyped(ch);
  } // HandlePostWMImeChar
  private void HandleWMMouseLeave() {
    OnMouseLeave();
  } // HandleWMMouseLeave
  private void HandleWMSize() {
    OnSizeChanged();
  } // HandleWMSize
  private MessageHandlingResult HandleWMMouseHover() {
    if (OnMouseHover())
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMMouseHover
  /// <summary>
  /// The low and high words of lparam are the client x and y of the cursor; clicks is fixed at 1
  /// and delta at 0 for plain mouse moves.
  /// </summary>
  private MessageHandlingResult HandleWMMouseMove(IntPtr wparam, IntPtr lparam) {
    if (OnMouseMove(NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMMouseMove
  private MessageHandlingResult HandleWMButtonDoubleClick(IntPtr wparam, IntPtr lparam) {
    if (OnDoubleClick(NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMButtonDoubleClick
  private MessageHandlingResult HandleWMButtonDown(IntPtr wparam, IntPtr lparam) {
    if (OnMouseDown(NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMButtonDown
  private MessageHandlingResult HandleWMButtonUp(IntPtr wparam, IntPtr lparam) {
    if (OnMouseUp(NativeMethods.TranslateMouseButtons(wparam), 1, 0, Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMButtonUp
  private MessageHandlingResult HandleWMMouseWheel(IntPtr wparam, IntPtr lparam) {
    // The wheel delta is the high word of wparam, while lparam still carries the x/y pair.
    if (OnMouseWheel(NativeMethods.TranslateMouseButtons(wparam), 1, Logic.HI(wparam.ToInt32()), Logic.LO(lparam.ToInt32()), Logic.HI(lparam.ToInt32())))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMMouseWheel
  private MessageHandlingResult HandleWMSetCursor(IntPtr lparam) {
    HitTestCode code = (HitTestCode)Logic.LO(lparam.ToInt32());
    WindowMessage message = (WindowMessage)Logic.HI(lparam.ToInt32());
    if (OnSetCursor(code, message))
      return MessageHandlingResult.CancelDefault;
    return MessageHandlingResult.DoDefault;
  } // HandleWMSetCursor
  /// <summary>
  /// True when the calling thread is the one that created the view window, which is the only thread
  /// on which its messages are dispatched.
  /// </summary>
  private bool OnTextViewThread() {
    uint currentProcess;
    uint threadId;
    threadId = NativeMethods.GetWindowThreadProcessId((IntPtr)_Handle, out currentProcess);
    uint currentThreadId = NativeMethods.GetCurrentThreadId();
    return (threadId == currentThreadId);
  } // OnTextViewThread

  #region Invoke Support for Windows Form Applications
  /// <summary>
  /// Dequeues and runs one entry at a time, taking the lock only around each dequeue so callbacks
  /// can queue more work without deadlocking. EventHandler and MethodInvoker delegates are called
  /// directly, others through DynamicInvoke. Any exception is stored on the entry as its base
  /// exception, and Complete always runs so waiters are released.
  /// </summary>
  private void InvokeMarshalledCallbacks() {
    InvokeCallbackEntry entry = null;
    lock (m_InvokeCallbackList) {
      if (m_InvokeCallbackList.Count > 0)
        entry = (InvokeCallbackEntry)m_InvokeCallbackList.Dequeue();
    }
    while (entry != null) {
      // Entries with no delegate are skipped.
      if (entry.m_Method != null) {
        try {
          if (entry.m_Method is EventHandler)
            ((EventHandler)entry.m_Method)(entry.m_Owner, EventArgs.Empty);
          else if (entry.m_Method is MethodInvoker)
            ((MethodInvoker)entry.m_Method)();
          else
            entry.m_ReturnValue = entry.m_Method.DynamicInvoke(entry.m_Args);
        } catch (Exception exInvoke) {
          entry.m_Exception = exInvoke.GetBaseException();
        } finally {
          entry.Complete();
          // An asynchronous caller may never call EndInvoke, so its exception is also reported
          // through Application.OnThreadException; synchronous callers get it rethrown by
          // MarshalledInvoke instead.
          if (entry.m_Exception != null && !entry.m_Synchronous)
            Application.OnThreadException(entry.m_Exception);
        }
      } // if
      lock (m_InvokeCallbackList) {
        if (m_InvokeCallbackList.Count > 0)
          entry = (InvokeCallbackEntry)m_InvokeCallbackList.Dequeue();
        else
          entry = null;
      } // lock
    }
  } // InvokeMarshalledCallbacks

  /// <summary>
  /// One queued delegate call, doubling as the IAsyncResult handed back by BeginInvoke. The wait
  /// handle is created only when someone asks for it, so calls that finish before anyone waits
  /// never allocate an event.
  /// </summary>
  private class InvokeCallbackEntry : IAsyncResult {
    internal object[] m_Args;
    internal Exception m_Exception;
    internal Delegate m_Method;
    /// <summary>
    /// Used by EndInvoke to reject results that belong to another view.
    /// </summary>
    internal TextView m_Owner;
    internal object m_ReturnValue;
    private bool m_IsCompleted;
    internal bool m_Synchronous;
    private ManualResetEvent m_ResetEvent;

    public InvokeCallbackEntry(TextView owner, Delegate method, object[] args, bool synchronous) {
      m_Owner = owner;
      m_Method = method;
      m_Args = args;
      m_Synchronous = synchronous;
    }

    /// <summary>
    /// Closes the lazily created event when the entry is collected, because no Dispose path exists
    /// for it.
    /// </summary>
    ~InvokeCallbackEntry() {
      if (m_ResetEvent != null)
        m_ResetEvent.Close();
    }

    /// <summary>
    /// The flag is set before the event is signalled, so a thread woken by the event always sees
    /// IsCompleted as true.
    /// </summary>
    public void Complete() {
      m_IsCompleted = true;
      if (m_ResetEvent != null) {
        m_ResetEvent.Set();
      }
    }

    #region IAsyncResult Members
    public object AsyncState {
      get {
        return null;
      }
    } // AsyncState
    /// <summary>
    /// True only for entries queued through Invoke that have finished; BeginInvoke entries always
    /// report false.
    /// </summary>
    public bool CompletedSynchronously {
      get {
        return m_IsCompleted && m_Synchronous;
      }
    } // CompletedSynchronously
    /// <summary>
    /// When the event is first created after completion, it is set at once so a later WaitOne
    /// returns without blocking.
    /// </summary>
    public WaitHandle AsyncWaitHandle {
      get {
        if (m_ResetEvent == null) {
          m_ResetEvent = new ManualResetEvent(false);
          if (m_IsCompleted)
            m_ResetEvent.Set();
        }
        return m_ResetEvent;
      }
    } // AsyncWaitHandle
    public bool IsCompleted {
      get {
        return m_IsCompleted;
      }
    } // IsCompleted
    #endregion
  } // InvokeCallbackEntry

  /// <summary>
  /// Queues a call to run on the view thread. A synchronous call from the view thread drains the
  /// queue in place, so entries queued earlier still run first. Any other call posts WM_INVOKE.
  /// Asynchronous calls return the entry right away; synchronous ones wait, then rethrow the stored
  /// exception or return the result.
  /// </summary>
  private object MarshalledInvoke(Delegate method, object[] args, bool synchronous) {
    bool handleSynchronously = false;
    if (OnTextViewThread() && synchronous)
      handleSynchronously = true;
    // The arguments are copied into a new array so a caller that reuses or edits its array after
    // queuing does not change what the callback receives.
    object[] argsCopy = null;
    if (args != null) {
      argsCopy = new object[args.Length];
      args.CopyTo(argsCopy, 0);
    }
    InvokeCallbackEntry entry = new InvokeCallbackEntry(this, method, argsCopy, synchronous);
    lock (m_InvokeCallbackList) {
      m_InvokeCallbackList.Enqueue(entry);
    }
    if (handleSynchronously)
      InvokeMarshalledCallbacks();
    else
      NativeMethods.PostMessage(_Handle, WM_INVOKE, IntPtr.Zero, IntPtr.Zero);

    // Synchronous Invoke?
    if (!synchronous)
      return entry;
    // Reached from another thread after posting, this blocks until the window thread processes
    // WM_INVOKE and completes the entry.
    if (!entry.IsCompleted)
      entry.AsyncWaitHandle.WaitOne();
    if (entry.m_Exception != null)
      throw entry.m_Exception;
    return entry.m_ReturnValue;
  }
  #endregion
  /// <summary>
  /// Caches the editor's regular and bold font handles and the regular font's average character
  /// width. The width is read by selecting the font into the painter's device context; the previous
  /// font is always restored. On failure _FontsValid stays false, so the next font property access
  /// tries again.
  /// </summary>
  private void CalcFonts() {
    lock (this) {
      _RegularFont = CodeRush.VSSettings.RegularFontHandle;
      _BoldFont = CodeRush.VSSettings.BoldFontHandle;
      IntPtr hfontPriorRegular = Painter.HDC.SelectObject(_RegularFont);
      try {
        TEXTMETRIC textMetrics;
        if (!NativeMethods.GetTextMetrics(Painter.HDC.Handle, out textMetrics)) {
          Log.SendWin32Error(true);
          return;
        }
        _AverageCharWidth = textMetrics.tmAveCharWidth;
      } finally {
        Painter.HDC.SelectObject(hfontPriorRegular);
      }
      _FontsValid = true;
      // Listeners are told about the new fonts only after the cache is fully valid.
      CodeRush.TextViews.EditorFontUpdated();
    } // lock
  } // CalcFonts
  /// <summary>
  /// The gutter spans from the left edge to the X where text starts, for the full client height;
  /// _GutterValid is set even after an error, leaving an empty rectangle until the next
  /// invalidation.
  /// </summary>
  private void CalcGutterRect() {
    int gutterWidth;
    gutterWidth = GetGutterWidth();
    RECT clientRect;
    clientRect = _Handle.ClientRect;
    try {
      _GutterRect = new Rectangle(0, 0, gutterWidth, clientRect.Bottom);
    } catch {
      Log.SendError("Problem calculating gutter size. Top line = {0}", TopLine);
      _GutterRect = Rectangle.Empty;
    }
    _GutterValid = true;
  } // CalcGutterRect
  /// <summary>
  /// Finds the pixel X where text begins by taking the first visible line not hidden in a collapsed
  /// region and measuring the point of its leftmost displayed column. Returns 0 when the document
  /// is gone or every visible line is collapsed.
  /// </summary>
  private int GetGutterWidth() {
    if (TextDocument == null) {
      Log.SendWarning("Call to GetGutterWidth with TextView having a null value for TextDocument (shut down?).");
      return 0;
    }
    int top;
    int bottom;
    GetTopAndBottomLines(out top, out bottom);
    for (int i = top; i <= bottom; i++) {
      if (!Lines.InCollapsedRegion(i)) {
        int left = GetDisplayLeftColumn(i);
        int leftOffset = TextDocument.TabColumnToOffset(i, left);
        int tabColumn = TextDocument.OffsetToTabColumn(i, leftOffset);
        // When the left display column falls inside a tab, the offset maps back to an earlier tab
        // column; the gap is added in whole column widths. Example: left 10, tab column 8, column
        // width 7 gives a partialX of 14 pixels.
        int partialX = (left - tabColumn) * ColumnWidth;
        return GetPoint(i, leftOffset).X + partialX - 1;
      }
    }
    Log.SendWarning("Improperly calculated gutter width");
    return 0;
  } // GetGutterWidth
  /// <summary>
  /// Depth-first search of a menu tree for the item whose non-public MenuID, read by reflection,
  /// equals the command id; returns null when no item in the tree matches.
  /// </summary>
  private MenuItem GetMenuItem(MenuItem menuItem, int id) {
    if ((int)CodeRush.Reflection.GetNonPublicValue(menuItem, "MenuID") == id)
      return menuItem;
    if (menuItem.MenuItems != null) {
      foreach (MenuItem item in menuItem.MenuItems) {
        MenuItem childItem = GetMenuItem(item, id);
        if (childItem != null)
          return childItem;
      } // foreach
    }
    return null;
  } // GetMenuItem
  /// <summary>
  /// The sentinel coordinates lie far outside any client area, so the next real WM_MOUSEMOVE never
  /// matches them and is always processed.
  /// </summary>
  private void ResetMouseMoveCoordinates() {
    _MouseIsOutsideWindow = true;
    _LastMouseMoveX = -99999;
    _LastMouseMoveY = -99999;
  } // ResetMouseMoveCoordinates
  /// <summary>
  /// Makes the tile under the cursor active and lets it handle the cursor first. If it does not
  /// cancel, the tile visual under the cursor is made active, and a visual with a non-default
  /// cursor sets Cursor.Current and cancels, so the editor does not replace that cursor.
  /// </summary>
  private void TileSetCursor(EditorSetCursorEventArgs ea) {
    try {
      Tile tile = GetTileAt(ea.X, ea.Y);
      SetActiveTile(tile);
      if (tile != null)
        tile.OnSetCursor(ea);
      if (ea.Cancel)
        return;
      double offsetX;
      double offsetY;
      TileVisual tileVisual = GetTileVisualAt(ea.X, ea.Y, out offsetX, out offsetY);
      SetActiveTileVisual(tileVisual, offsetX, offsetY);
      if (tileVisual == null)
        return;
      if (tileVisual.Cursor == CodeCursor.Default)
        return;
      Cursor.Current = CodeCursors.ConvertTo<Cursor>(tileVisual.Cursor);
      ea.Cancel = true;
    } catch (Exception ex) {
      Log.SendException(ex);
    }
  } // TileSetCursor
  /// <summary>
  /// Repaints only the bounds of a tile visual's current geometry; null visuals, missing geometry
  /// and empty bounds are ignored.
  /// </summary>
  private void Invalidate(TileVisual tile) {
    if (tile == null)
      return;
    ElementFrameGeometry frameGeometry = tile.CalculateGeometry();
    if (frameGeometry == null)
      return;
    Rect boundaries = frameGeometry.Bounds;
    if (boundaries.IsEmpty)
      return;
    Invalidate(boundaries.ConvertTo<Rectangle>());
  } // Invalidate
  #region Highlight Support
  /// <summary>
  /// With forceRectangle the path is one box from the first rect's top-left to the second rect's
  /// bottom-right. Otherwise it is an eight-point outline: it runs from the first rect's left to
  /// the right edge of the view, down to one line above the second rect's bottom, in to that rect's
  /// right, down to its bottom, across to the gutter, and back up to one line below the first
  /// rect's top.
  /// </summary>
  private GraphicsPath BuildHighlightPath(Rectangle firstRect, Rectangle secondRect, bool forceRectangle) {
    Point[] points;
    if (forceRectangle) {
      points = new Point[4];
      points[0] = new Point(firstRect.Left, firstRect.Top);
      points[1] = new Point(secondRect.Right - 1, firstRect.Top);
      points[2] = new Point(secondRect.Right - 1, secondRect.Bottom - 1);
      points[3] = new Point(firstRect.Left, secondRect.Bottom - 1);
    } else {
      int leftlineX = GutterWidth;
      int rightlineX = Width;
      int lineHeight = LineHeight;
      int secondRectBottomAdjusted = secondRect.Bottom - lineHeight;
      int firstRectTopAdjusted = firstRect.Top + lineHeight;
      points = new Point[8];
      points[0] = new Point(firstRect.Left, firstRect.Top);
      points[1] = new Point(rightlineX - 1, firstRect.Top);
      points[2] = new Point(rightlineX - 1, secondRectBottomAdjusted);
      points[3] = new Point(secondRect.Right, secondRectBottomAdjusted);
      points[4] = new Point(secondRect.Right, secondRect.Bottom - 1);
      points[5] = new Point(leftlineX, secondRect.Bottom - 1);
      points[6] = new Point(leftlineX, firstRectTopAdjusted);
      points[7] = new Point(firstRect.Left, firstRectTopAdjusted);
    }
    byte[] pointTypes = GetPointTypes(points);
    return new GraphicsPath(points, pointTypes);
  } // BuildHighlightPath
  /// <summary>
  /// The first point starts the figure, the last is a line that also closes it, and every point in
  /// between is a line. For four points this gives Start, Line, Line, Line|CloseSubpath.
  /// </summary>
  private byte[] GetPointTypes(Point[] points) {
    byte[] results = new byte[points.Length];
    for (int i = 0; i < points.Length; i++) {
      if (i == 0)
        results[i] = (byte)PathPointType.Start;
      else if (i == points.Length - 1)
        results[i] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);
      else
        results[i] = (byte)PathPointType.Line;
    }
    return results;
  } // GetPointTypes
  /// <summary>
  /// Builds the box spanning both points and extends its bottom by one line height, because the
  /// points mark the tops of text lines. Example: (10,20) and (50,20) with LineHeight 16 give
  /// (10,20,40,16).
  /// </summary>
  private Rectangle PointsToRect(Point point1, Point point2) {
    int left = Math.Min(point1.X, point2.X);
    int top = Math.Min(point1.Y, point2.Y);
    int right = Math.Max(point1.X, point2.X);
    int bottom = Math.Max(point1.Y, point2.Y) + LineHeight;
    int width = right - left;
    int height = bottom - top;
    return new Rectangle(left, top, width, height);
  } // PointsToRect
  #endregion
  #endregion
  #region Protected Overrides
  // Calculation Methods
  protected override void CalcMeasurements() {
    base.CalcMeasurements();
    // The space width is measured with the current default font, either regular or bold as the
    // plain-text setting says.
    lock (this) {
      _SpaceWidth = GetTextExtent(" ").Width;
    }
  } // CalcMeasurements
  /// <summary>
  /// Refreshes the cached visible line and column counts and the first displayed line and column
  /// from the scroll bars; the scroll ranges are read only to fill the out parameters.
  /// </summary>
  protected override void CalcCoordinates() {
    base.CalcCoordinates();
    lock (this) {
      int dummyMax;
      int dummyMin;
      int visibleLines;
      int displayTopLine;
      GetVerticalScrollInfo(out dummyMin, out dummyMax, out visibleLines, out displayTopLine);
      int visibleColumns;
      int displayLeftColumn;
      GetHorizontalScrollInfo(out dummyMin, out dummyMax, out visibleColumns, out displayLeftColumn);
      CachedVisibleLineCount = visibleLines;
      CachedVisibleColumnCount = visibleColumns;
      CachedDisplayTopLine = displayTopLine;
      CachedDisplayLeftColumn = displayLeftColumn;
      CachedCoordinatesValid = true;
    } // lock
  } // CalcCoordinates
  /// <summary>
  /// Translates the visible display lines into 1-based buffer lines through the top text layer, so
  /// collapsed regions are taken into account. Without a layer both lines become -1. The top
  /// display line is clamped into range, and the bottom is clamped to the last display line.
  /// Example: 50 display lines, top 48 and 10 visible give a bottom of 58, which is clamped to 49.
  /// Any failed conversion leaves the cache marked invalid.
  /// </summary>
  protected override void CalcTopAndBottomLines() {
    base.CalcTopAndBottomLines();
    Option<IVsTextLayer> topLayer = TextViewUtils.GetTopLayer(VsTextView);
    if (topLayer.IsNone) {
      CachedTopLine = -1;
      CachedBottomLine = -1;
      return;
    }
    IVsTextLayer layer = topLayer.Value;
    if (!CachedCoordinatesValid)
      CalcCoordinates();
    try {
      int displayTopLine;
      if (HResult.Failed(layer.GetLineCount(out displayTopLine))) {
        Log.SendStackTrace(ImageTypeClass.Error, "Error raised while getting the number of display lines from the TextView.");
        return;
      }
      if (CachedDisplayTopLine > displayTopLine)
        CachedDisplayTopLine = displayTopLine - 1;
      int topLine;
      int dummy;
      if (HResult.Failed(layer.LocalLineIndexToBase(CachedDisplayTopLine, 0, out topLine, out dummy))) {
        Log.SendStackTrace(ImageTypeClass.Error, "Error raised while converting the top display line to a buffer line. Display line={0}, Display line count={1}", CachedDisplayTopLine, displayTopLine);
        return;
      }
      // Layer indexes are zero-based while this class exposes 1-based line numbers, hence the +1.
      CachedTopLine = topLine + 1;
      CachedBottomLine = CachedDisplayTopLine + CachedVisibleLineCount;
      if (displayTopLine <= CachedBottomLine)
        CachedBottomLine = displayTopLine - 1;
      if (HResult.Failed(layer.LocalLineIndexToBase(CachedBottomLine, 0, out topLine, out dummy))) {
        Log.SendStackTrace(ImageTypeClass.Error, "Error raised while converting the bottom display line to a buffer line. Display line={0}, Display line count={1}", CachedBottomLine, displayTopLine);
        return;
      }
      CachedBottomLine = topLine + 1;
      CachedTopAndBottomLinesValid = true;
    } catch (Exception ex) {
      Log.SendException("Exception raised while calculating the top and bottom buffer lines in view.", ex);
    }
  } // CalcTopAndBottomLines
  /// <summary>
  /// Line and offset arrive 1-based and are shifted to the layer's zero-based indexes; with no
  /// layer every position counts as visible.
  /// </summary>
  protected override bool CheckLineOffsetIsVisible(int line, int offset) {
    Option<IVsTextLayer> topLayer = TextViewUtils.GetTopLayer(VsTextView);
    if (topLayer.IsNone)
      return true;
    return TextLayerUtils.IsVisibleInLayer(topLayer.Value, line - 1, offset - 1);
  } // CheckLineOffsetIsVisible
  /// <summary>
  /// Font and gutter caches are dropped along with the base caches, so the next access recalculates
  /// them.
  /// </summary>
  protected override void InvalidateAllData() {
    base.InvalidateAllData();
    _FontsValid = false;
    _GutterValid = false;
  } // InvalidateAllData
  #endregion
  #region Internal Methods
  /// <summary>
  /// Each of these lazily created argument objects is reused for every event of its kind and
  /// cleared after each raise, instead of being allocated per message.
  /// </summary>
  protected internal EditorMouseEventArgs EditorMouseDoubleClickArgs {
    get {
      if (_EditorMouseDoubleClickArgs == null)
        _EditorMouseDoubleClickArgs = new EditorMouseEventArgs();
      return _EditorMouseDoubleClickArgs;
    } // get
  } // EditorMouseDoubleClick
  protected internal EditorMouseEventArgs EditorMouseDownArgs {
    get {
      if (_EditorMouseDownArgs == null)
        _EditorMouseDownArgs = new EditorMouseEventArgs();
      return _EditorMouseDownArgs;
    } // get
  } // EditorMouseDown
  protected internal EditorEventArgs EditorMouseEnterArgs {
    get {
      if (_EditorMouseEnterArgs == null)
        _EditorMouseEnterArgs = new EditorEventArgs();
      return _EditorMouseEnterArgs;
    } // get
  } // EditorMouseEnter
  protected internal EditorMouseHoverEventArgs EditorMouseHoverArgs {
    get {
      if (_EditorMouseHoverArgs == null)
        _EditorMouseHoverArgs = new EditorMouseHoverEventArgs();
      return _EditorMouseHoverArgs;
    } // get
  } // EditorMouseHover
  protected internal EditorEventArgs EditorMouseLeaveArgs {
    get {
      if (_EditorMouseLeaveArgs == null)
        _EditorMouseLeaveArgs = new EditorEventArgs();
      return _EditorMouseLeaveArgs;
    } // get
  } // EditorMouseLeave
  protected internal EditorEventArgs EditorSizeChangedArgs {
    get {
      if (_EditorSizeChangedArgs == null)
        _EditorSizeChangedArgs = new EditorEventArgs();
      return _EditorSizeChangedArgs;
    } // get
  } // EditorSizeChanged
  protected internal EditorMouseEventArgs EditorMouseMoveArgs {
    get {
      if (_EditorMouseMoveArgs == null)
        _EditorMouseMoveArgs = new EditorMouseEventArgs();
      return _EditorMouseMoveArgs;
    } // get
  } // EditorMouseMove
  protected internal EditorMouseEventArgs EditorMouseUpArgs {
    get {
      if (_EditorMouseUpArgs == null)
        _EditorMouseUpArgs = new EditorMouseEventArgs();
      return _EditorMouseUpArgs;
    } // get
  } // EditorMouseUp
  protected internal EditorMouseEventArgs EditorMouseWheelArgs {
    get {
      if (_EditorMouseWheelArgs == null)
        _EditorMouseWheelArgs = new EditorMouseEventArgs();
      return _EditorMouseWheelArgs;
    } // get
  } // EditorMouseWheel
  /// <summary>
  /// Reading any font property triggers CalcFonts while the cache is invalid.
  /// </summary>
  protected internal int AverageCharWidth {
    get {
      if (!_FontsValid)
        CalcFonts();
      return _AverageCharWidth;
    }
  } // AverageCharWidth
  protected internal IntPtr BoldFont {
    get {
      if (!_FontsValid)
        CalcFonts();
      return _BoldFont;
    }
  } // BoldFont
  protected internal IntPtr RegularFont {
    get {
      if (!_FontsValid)
        CalcFonts();
      return _RegularFont;
    }
  } // RegularFont
  /// <summary>
  /// Recalculated on demand after size or top/bottom line invalidation clears _GutterValid.
  /// </summary>
  public Rectangle GutterRect {
    get {
      if (!_GutterValid)
        CalcGutterRect();
      return _GutterRect;
    }
  } // GutterRect
  /// <summary>
  /// The shared typing-args object is filled, raised, read for Cancel and then emptied, so handlers
  /// must not keep it after the event returns.
  /// </summary>
  private bool OnCharacterTyping(char character) {
    _EditorCharacterTypingArgs.SetValues(this, character);
    EventNexus.OnEditorCharacterTyping(_EditorCharacterTypingArgs);
    bool result = _EditorCharacterTypingArgs.Cancel;
    _EditorCharacterTypingArgs.SetValues(null);
    return result;
  } // OnCharacterTyping
  private void OnCharacterTyped(char character) {
    _EditorCharacterTypedArgs.SetValues(this, character);
    EventNexus.OnEditorCharacterTyped(_EditorCharacterTypedArgs);
    _EditorCharacterTypedArgs.SetValues(null);
  } // OnCharacterTyped
  /// <summary>
  /// Offers the double click first to the tile and then to the tile visual under the point; either
  /// can cancel and stop the global EventNexus event. The result is true when the editor's own
  /// handling should be suppressed. Exceptions are logged and report false, so the editor still
  /// handles the click.
  /// </summary>
  internal bool OnDoubleClick(MouseButtons button, int clicks, int delta, int x, int y) {
    try {
      EditorMouseDoubleClickArgs.SetValues(this, button, clicks, delta, x, y);
      Tile tile = GetTileAt(EditorMouseDoubleClickArgs.X, EditorMouseDoubleClickArgs.Y);
      if (tile != null) {
        tile.OnDoubleClick(EditorMouseDoubleClickArgs);
        if (EditorMouseDoubleClickArgs.Cancel)
          return true;
      }
      TileVisual tileVisual = GetTileVisualAt(EditorMouseDoubleClickArgs.X, EditorMouseDoubleClickArgs.Y);
      if (tileVisual != null) {
        tileVisual.OnDoubleClick(EditorMouseDoubleClickArgs);
        if (EditorMouseDoubleClickArgs.Cancel)
          return true;
      }
      EventNexus.OnEditorMouseDoubleClick(EditorMouseDoubleClickArgs);
      bool result = EditorMouseDoubleClickArgs.Cancel;
      EditorMouseDoubleClickArgs.ClearValues();
      return result;
    } catch (Exception ex) {
      Log.SendException(ex);
      return false;
    }
  } // OnDoubleClick
  /// <summary>
  /// Tile handling runs first, then the active issue is updated from the cursor position. The
  /// global set-cursor event is raised only when no tile cancelled.
  /// </summary>
  internal bool OnSetCursor(HitTestCode code, WindowMessage message) {
    try {
      _EditorSetCursorArgs.SetValues(this, code, message);
      TileSetCursor(_EditorSetCursorArgs);
      SetActiveIssue(_EditorSetCursorArgs.X, _EditorSetCursorArgs.Y);
      bool result = _EditorSetCursorArgs.Cancel;
      if (!result) {
        EventNexus.OnEditorSetCursor(_EditorSetCursorArgs);
        result = _EditorSetCursorArgs.Cancel;
      }
      _EditorSetCursorArgs.SetValues(null);
      return result;
    } catch (Exception ex) {
      Log.SendException(ex);
      return false;
    }
  } // OnSetCursor
  /// <summary>
  /// Scrolling moves content under any active tile, so the whole view is repainted and the tile and
  /// active issue are cleared before listeners are told.
  /// </summary>
  internal override void OnScrolled(ScrollBarConstants bar, int pixels) {
    _EditorScrolledArgs.SetValues(this, bar, pixels);
    if (_ActiveTile != null) {
      Invalidate();
      _ActiveTile = null;
    }
    SetActiveIssue(null);
    EventNexus.OnEditorScrolled(_EditorScrolledArgs);
    _EditorScrolledArgs.ClearValues();
  } // OnScrolled
  internal void OnMouseEnter() {
    try {
      EditorMouseEnterArgs.SetValues(this);
      EventNexus.OnEditorMouseEnter(EditorMouseEnterArgs);
      EditorMouseEnterArgs.ClearValues();
    } catch (Exception ex) {
      Log.SendException("Exception thrown in call to OnMouseEnter.", ex);
    }
  } // OnMouseEnter
  /// <summary>
  /// Resetting the coordinates makes the next move inside the window raise MouseEnter again; the
  /// active tile's area is repainted to remove its hover state.
  /// </summary>
  internal void OnMouseLeave() {
    ResetMouseMoveCoordinates();
    EditorMouseLeaveArgs.SetValues(this);
    EventNexus.OnEditorMouseLeave(EditorMouseLeaveArgs);
    EditorMouseLeaveArgs.ClearValues();
    if (_ActiveTile != null) {
      Invalidate(_ActiveTile.Bounds);
      _ActiveTile = null;
    }
    SetActiveIssue(null);
  } // OnMouseLeave
  internal void OnSizeChanged() {
    EditorSizeChangedArgs.SetValues(this);
    EventNexus.OnEditorSizeChanged(EditorSizeChangedArgs);
    EditorSizeChangedArgs.ClearValues();
  } // OnSizeChanged
  /// <summary>
  /// Handlers of the hover event set this to ask OnMouseHover to cancel the editor's default hover
  /// handling; it is reset before each hover event.
  /// </summary>
  [Browsable(false)]
  public bool CancelMouseHover {
    get {
      return _CancelMouseHover;
    } // get
    set {
      _CancelMouseHover = value;
    } // set
  } // CancelMouseHover
  /// <summary>
  /// Raises hover for the source position under the mouse and returns whatever a handler stored in
  /// CancelMouseHover during that event.
  /// </summary>
  internal bool OnMouseHover() {
    try {
      _CancelMouseHover = false;
      SourcePoint sourcePoint = GetSourcePointUnderMouse();
      EditorMouseHoverArgs.SetValues(this, sourcePoint);
      EventNexus.OnEditorMouseHover(EditorMouseHoverArgs);
      EditorMouseHoverArgs.ClearValues();
      return _CancelMouseHover;
    } catch (Exception ex) {
      Log.SendException(ex);
      return false;
    }
  } // OnMouseHover
  /// <summary>
  /// Same tile-then-visual order as the double click, except the tile visual receives the point
  /// relative to its own top-left. The right-button flag is recorded only when the event reaches
  /// EventNexus, and OnMouseUp then raises the context-menu event.
  /// </summary>
  internal bool OnMouseDown(MouseButtons button, int clicks, int delta, int x, int y) {
    try {
      EditorMouseDownArgs.SetValues(this, button, clicks, delta, x, y);
      Tile tile = GetTileAt(EditorMouseDownArgs.X, EditorMouseDownArgs.Y);
      if (tile != null) {
        tile.OnMouseDown(EditorMouseDownArgs);
        if (EditorMouseDownArgs.Cancel)
          return true;
      }
      double offsetX;
      double offsetY;
      TileVisual tileVisual = GetTileVisualAt(EditorMouseDownArgs.X, EditorMouseDownArgs.Y, out offsetX, out offsetY);
      if (tileVisual != null) {
        EditorMouseDownArgs.ClientPoint = new CodePoint(offsetX, offsetY);
        tileVisual.OnMouseDown(EditorMouseDownArgs);
        if (EditorMouseDownArgs.Cancel)
          return true;
      }
      // The arguments are filled again from the raw message before the global event, so listeners
      // get window coordinates rather than a tile visual's offsets.
      EditorMouseDownArgs.SetValues(this, button, clicks, delta, x, y);
      EventNexus.OnEditorMouseDown(EditorMouseDownArgs);
      bool result = EditorMouseDownArgs.Cancel;
      EditorMouseDownArgs.ClearValues();
      _RightMouseButtonDown = (button == MouseButtons.Right);
      return result;
    } catch (Exception ex) {
      Log.SendException(ex);
      return false;
    }
  } // OnMouseDown
  /// <summary>
  /// A move to the same coordinates as the last one returns true, which cancels the editor's
  /// handling of that duplicate WM_MOUSEMOVE. Otherwise it raises MouseEnter on first entry,
  /// forwards the move to the active tile visual in its local coordinates, raises the global event,
  /// and re-arms mouse tracking so hover and leave messages keep coming.
  /// </summary>
  internal bool OnMouseMove(MouseButtons button, int clicks, int delta, int x, int y) {
    if (x == _LastMouseMoveX && y == _LastMouseMoveY)
      return true;
    _LastMouseMoveX = x;
    _LastMouseMoveY = y;
    if (_MouseIsOutsideWindow) {
      _MouseIsOutsideWindow = false;
      OnMouseEnter();
    }
    if (ActiveTileVisual != null) {
      Rectangle elementBounds = ActiveTileVisual.CalculateGeometry().Bounds.ConvertTo<Rectangle>();
      elementBounds = GetHostElementRect(elementBounds);
      // Example: a visual hosted at left 200 and top 40 receives a cursor at (215,52) as the
      // client point (15,12).
      int tileClientX = x - elementBounds.Left;
      int tileClientY = y - elementBounds.Top;
      EditorMouseMoveArgs.SetValues(this, button, clicks, delta, x, y);
      EditorMouseMoveArgs.ClientPoint = new CodePoint(tileClientX, tileClientY);
      ActiveTileVisual.OnMouseMove(EditorMouseMoveArgs);
    }
    EditorMouseMoveArgs.SetValues(this, button, clicks, delta, x, y);
    if (!EditorMouseMoveArgs.Cancel)
      EventNexus.OnEditorMouseMove(EditorMouseMoveArgs);
    bool result = EditorMouseMoveArgs.Cancel;
    EditorMouseMoveArgs.ClearValues();
    _TrackMouseEventRequestArgs.Window = _Handle;
    // Tracking requests end after each hover or leave notification, so the request is renewed on
    // every handled move.
    NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
    return result;
  } // OnMouseMove
  internal bool OnMouseWheel(MouseButtons button, int clicks, int delta, int x, int y) {
    EditorMouseWheelArgs.SetValues(this, button, clicks, delta, x, y);
    EventNexus.OnEditorMouseWheel(EditorMouseWheelArgs);
    bool result = EditorMouseWheelArgs.Cancel;
    EditorMouseWheelArgs.ClearValues();
    return result;
  } // OnMouseWheel
  /// <summary>
  /// After a right-button down seen by OnMouseDown, the next button-up of any button raises
  /// EditorContextMenuShowing once and clears the flag.
  /// </summary>
  internal bool OnMouseUp(MouseButtons button, int clicks, int delta, int x, int y) {
    EditorMouseUpArgs.SetValues(this, button, clicks, delta, x, y);
    EventNexus.OnEditorMouseUp(EditorMouseUpArgs);
    bool result = EditorMouseUpArgs.Cancel;
    EditorMouseUpArgs.ClearValues();
    if (_RightMouseButtonDown) {
      EventNexus.OnEditorContextMenuShowing(new EditorContextMenuShowingEventArgs(this));
      _RightMouseButtonDown = false;
    }
    return result;
  } // OnMouseUp
  /// <summary>
  /// Sends leave to the old tile before enter to the new one; setting the same tile again does
  /// nothing.
  /// </summary>
  internal void SetActiveTile(Tile newTile) {
    if (_ActiveTile == newTile)
      return;
    if (_ActiveTile != null)
      _ActiveTile.OnMouseLeave();
    if (newTile != null)
      newTile.OnMouseEnter();
    _ActiveTile = newTile;
  } // SetActiveTile
  public void AddTile(Tile tile) {
    if (tile == null)
      return;
    tile.SetTextView(this);
    _TileCollection.Add(tile);
  } // AddTile
  public Tile GetTileAt(int x, int y) {
    return _TileCollection.Find(x, y);
  } // GetTileAt
  /// <summary>
  /// The old visual gets leave and is repainted before the base class switches, then the new visual
  /// gets enter with its local point and is repainted, so both hover states redraw.
  /// </summary>
  internal void SetActiveTileVisual(TileVisual newTile, double tileX, double tileY) {
    if (ActiveTileVisual == newTile)
      return;
    if (ActiveTileVisual != null) {
      ActiveTileVisual.OnMouseLeave(new EditorMouseEventArgs());
      Invalidate(ActiveTileVisual);
    }
    base.SetActiveTileVisual(newTile);
    if (ActiveTileVisual != null) {
      EditorMouseEventArgs ea = new EditorMouseEventArgs();
      ea.ClientPoint = new CodePoint(tileX, tileY);
      ActiveTileVisual.OnMouseEnter(ea);
      Invalidate(ActiveTileVisual);
    }
  } // SetActiveTileVisual
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void EnableSubClass() {
    if (_SubClass == null)
      return;
    _SubClass.Enable();
  } // EnableSubClass
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void DisableSubClass() {
    if (_SubClass == null)
      return;
    _SubClass.Disable();
  } // DisableSubClass
  /// <summary>
  /// Created on first use; Dispose releases it only when it was created.
  /// </summary>
  internal TextViewPainter Painter {
    get {
      if (_Painter == null)
        _Painter = new TextViewPainter(this);
      return _Painter;
    }
  } // Painter
  /// <summary>
  /// True while at least one LockView call has not been matched by UnlockView.
  /// </summary>
  internal bool IsSubclassLocked {
    get {
      return _LockViewCount > 0;
    }
  } // IsSubclassLocked
  #endregion
  #region Static Methods
  [Obsolete("TextView.FromHandle is not supported!")]
  public static TextView FromHandle(HWND handle) {
    return CodeRush.TextViews.FromHandle(handle);
  } // FromHandle
  /// <summary>
  /// A window counts as an editor view only when its parent's class name is exactly "VsEditPane",
  /// compared case-sensitively.
  /// </summary>
  public static bool IsValidEditView(HWND aHandle) {
    HWND parent = aHandle.ParentHandle;
    if (parent.IsEmpty)
      return false;
    return string.Compare(parent.ClassName, "VsEditPane", false) == 0;
  } // IsValidEditView
  public static void StartTextViewSubclasser() {
    WindowSubClassManager.Start();
  } // StartTextViewSubclasser
  public static void StopTextViewSubclasser() {
    WindowSubClassManager.Stop();
  } // StopTextViewSubclasser
  #endregion
  #region Public Members
  #region Attributes
  public override Rectangle Bounds {
    get {
      return (Rectangle)NativeMethods.GetClientRect(this);
    }
  } // Bounds
  public override Rectangle ScreenBounds {
    get {
      return (Rectangle)NativeMethods.GetWindowRect(this);
    }
  } // ScreenBounds
  public Graphics Graphics {
    get {
      return Painter.Graphics;
    }
  } // Graphics
  public override int GutterWidth {
    get {
      return GutterRect.Width;
    }
  } // GutterWidth
  /// <summary>
  /// Both conditions must hold: this is the active view and the keyboard focus is its own window.
  /// </summary>
  public override bool IsFocused {
    get {
      if (CodeRush.TextViews.Active != this)
        return false;
      return NativeMethods.GetFocus().Handle == Handle;
    }
  } // IsFocused
  public override int SpaceWidth {
    get {
      if (!MeasurementsValid)
        CalcMeasurements();
      return _SpaceWidth;
    }
  } // SpaceWidth
  /// <summary>
  /// Returns -1 when the view has no text buffer or the buffer has no language service id.
  /// </summary>
  public override int TabSize {
    get {
      Option<IVsTextLines> buffer = TextViewUtils.GetBuffer(VsTextView);
      if (buffer.IsNone)
        return -1;
      Option<Guid> languageServiceId = TextBufferUtils.GetLanguageServiceID(buffer.Value);
      if (languageServiceId.IsNone)
        return -1;
      return CodeRush.VSSettings.GetTabSize(languageServiceId.Value);
    } // get
  } // TabSize
  public TileCollection TileCollection {
    get {
      return _TileCollection;
    } // get
  } // TileCollection
  #endregion
  #region Methods
  #region DrawString Methods
  /// <summary>
  /// Converts the string to UTF-16 code units and draws it at the point with the current font and
  /// colors of the device context; a null string draws nothing. Returns the HRESULT from VsTextOut.
  /// </summary>
  public int DrawString(HDC hdc, string text, Point point) {
    ushort[] pText;
    if (text != null)
      pText = Array.ConvertAll(text.ToCharArray(), Convert.ToUInt16);
    else
      pText = new ushort[0];
    Microsoft.VisualStudio.OLE.Interop.RECT[] prtDrawn = new Microsoft.VisualStudio.OLE.Interop.RECT[1];
    return VisualStudioServices.VsTextOut.VsTextOut(hdc.Handle, pText.Length, pText, 0, point.X, point.Y, prtDrawn);
  } // DrawString
  /// <summary>
  /// Temporarily selects the font, draws with a transparent background in the given color, and
  /// always restores the prior font. Returns false when VsTextOut reports failure.
  /// </summary>
  public bool DrawString(HDC hdc, string text, System.Drawing.Point point, IntPtr hfont, Color color) {
    IntPtr hfontPrior = hdc.SelectObject(hfont);
    System.Drawing.Color priorColor = hdc.TextColor;
    try {
      BackgroundMode priorBkgndMode = hdc.BackgroundMode;
      hdc.BackgroundMode = BackgroundMode.Transparent;
      hdc.TextColor = color;
      int result = DrawString(hdc, text, point);
      if (HResult.Failed(result)) {
        Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) value returned from IVsTextOut.VsTextOut().", result);
        return false;
      }
      hdc.BackgroundMode = priorBkgndMode;
      hdc.TextColor = priorColor;
      return true;
    } finally {
      hdc.SelectObject(hfontPrior);
    }
  } // DrawString
  public void DrawString(Graphics graphics, string text, System.Drawing.Point point, IntPtr hfont, System.Drawing.Color color) {
    // The clip region is taken before GetHdc and selected into the raw device context, so GDI
    // drawing honours the Graphics clip; the region handle is deleted right after selection.
    HRGN hClipRegion = (HRGN)graphics.Clip.GetHrgn(graphics);
    HDC hdcGraphics = (HDC)graphics.GetHdc();
    try {
      NativeMethods.SelectClipRgn((IntPtr)hdcGraphics, (IntPtr)hClipRegion);
      NativeMethods.DeleteObject((IntPtr)hClipRegion);
      DrawString(hdcGraphics, text, point, hfont, color);
    } finally {
      graphics.ReleaseHdc((IntPtr)hdcGraphics);
    }
  } // DrawString
  /// <summary>
  /// The HFONT created from the Font exists only for this call and is deleted afterwards, even on
  /// failure.
  /// </summary>
  public void DrawString(Graphics graphics, string text, System.Drawing.Point point, Font font, System.Drawing.Color color) {
    IntPtr hfont = font.ToHfont();
    try {
      DrawString(graphics, text, point, hfont, color);
    } finally {
      NativeMethods.DeleteObject(hfont);
    }
  } // DrawString
  public void DrawString(string text, System.Drawing.Point point, Font font, System.Drawing.Color color) {
    IntPtr hfont = font.ToHfont();
    try {
      DrawString(text, point, hfont, color);
    } finally {
      NativeMethods.DeleteObject(hfont);
    }
  } // DrawString
  /// <summary>
  /// A failed draw usually means a stale painter device context, so the painter data is reset and
  /// the draw is tried once more with a fresh one.
  /// </summary>
  public void DrawString(string text, System.Drawing.Point point, IntPtr hfont, System.Drawing.Color color) {
    if (!DrawString(Painter.HDC, text, point, hfont, color)) {
      Log.SendWarning("A problem occurred while calling TextView.DrawString. Trying again with a new HDC...");
      Painter.InvalidateData();
      DrawString(Painter.HDC, text, point, hfont, color);
    }
  } // DrawString
  #endregion
  public override void SetFocus() {
    NativeMethods.SetFocus(Handle);
  } // SetFocus
  public Bitmap GetImage(Rectangle rect) {
    return CodeRush.Graphics.GetImageFromWindow(Handle, rect);
  } // GetImage
  /// <summary>
  /// Returns the X of column 1 on the first visible line where that position can be located, or 0
  /// when none can.
  /// </summary>
  public int GetLeftMarginOffset() {
    for (int i = TopLine, j = BottomLine; i <= j; i++) {
      Point p;
      if (GetPoint(i, 1, out p))
        return p.X;
    }
    return 0;
  }
  public Point GetScreenPoint(EnvDTE.TextPoint point) {
    if (point == null)
      throw new ArgumentNullException("point");
    return GetScreenPoint(point.Line, point.LineCharOffset);
  } // GetScreenPoint
  /// <summary>
  /// The row and column give the cell's top-left; the fractional parts then move inside the cell.
  /// Example: a column fraction of 0.5 with ColumnWidth 8 adds 4 pixels.
  /// </summary>
  public override bool GetPoint(DocPoint point, out Point result) {
    Point basePoint = Point.Empty;
    if (!GetPointFromLineAndColumn(point.Row, point.Column, out basePoint)) {
      result = Point.Empty;
      return false;
    }
    result = new Point(basePoint.X + (int)(point.PercentageOfColumnWidth * ColumnWidth), basePoint.Y + (int)(point.PercentageOfRowHeight * LineHeight));
    return true;
  } // GetPoint
  public Rectangle GetRectangleFromLanguageElement(LanguageElement element) {
    if (element == null)
      return Rectangle.Empty;
    return GetRectangleFromRange(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset);
  } // GetRectangleFromLanguageElement
  public Rectangle GetRectangleFromRangeOnLine(int lineNumber, int startOffset, int endOffset) {
    return GetRectangleFromRange(lineNumber, startOffset, lineNumber, endOffset);
  } // GetRectangleFromRangeOnLine
  public Rectangle GetRectangleFromRange(SourceRange range) {
    return GetRectangleFromRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
  } // GetRectangleFromRange
  /// <summary>
  /// Positions off screen are snapped to the nearest visible point first. A range over several
  /// lines is widened to run from the gutter to the right edge, because the middle lines may fill
  /// the whole width.
  /// </summary>
  public Rectangle GetRectangleFromRange(int startLineNumber, int startOffset, int endLineNumber, int endOffset) {
    Point start = GetNearestVisiblePoint(startLineNumber, startOffset);
    Point end = GetNearestVisiblePoint(endLineNumber, endOffset);
    Rectangle resultRect = PointsToRect(start, end);
    if (startLineNumber != endLineNumber) {
      resultRect.X = GutterWidth;
      resultRect.Width = Width - resultRect.X;
    }
    return resultRect;
  } // GetRectangleFromRange
  [Obsolete("Use MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat) instead.")]
  public override System.Drawing.SizeF MeasureString(string text, System.Drawing.Font font, bool useDisplayFormat) {
    if (string.IsNullOrEmpty(text) || font == null || Graphics == null) {
      return SizeF.Empty;
    } else if (!useDisplayFormat) {
      return Graphics.MeasureString(text, font);
    } else {
      using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone()) {
        format.Trimming = StringTrimming.EllipsisCharacter;
        return Graphics.MeasureString(text, font, 0, format);
      }
    }
  }
  public override DevExpress.ZenmeRix.Platform.Drawing.Size MeasureString(string text, string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, bool useDisplayFormat) {
    return PlatformEngine.MeasureString<GdiTextView>(this, text, fontName, fontSize, fontStyle, useDisplayFormat);
  }
  #region GetTextExtent Methods
  /// <summary>
  /// Measures with whatever font is selected in the device context; on a failed HRESULT the error
  /// is logged, size stays Size.Empty and false is returned.
  /// </summary>
  private bool GetTextExtent(HDC hdc, string text, out Size size) {
    size = Size.Empty;
    ushort[] pText;
    if (text != null)
      pText = Array.ConvertAll(text.ToCharArray(), Convert.ToUInt16);
    else
      pText = new ushort[0];
    SIZE[] prtSize = new SIZE[1];
    int result = VisualStudioServices.VsTextOut.VsGetTextExtent(hdc.Handle, pText.Length, pText, prtSize);
    if (HResult.Failed(result)) {
      Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) value returned from IVsTextOut.VsGetTextExtent() for text, '{1}'.", result, text);
      return false;
    }
    size = new Size(prtSize[0].cx, prtSize[0].cy);
    return true;
  } // GetTextExtent
  /// <summary>
  /// Selects the font only for the measurement and always restores the prior one.
  /// </summary>
  private bool GetTextExtent(HDC hdc, string text, IntPtr hfont, out Size size) {
    IntPtr hfontPrior = hdc.SelectObject(hfont);
    try {
      return GetTextExtent(hdc, text, out size);
    } finally {
      hdc.SelectObject(hfontPrior);
    }
  } // GetTextExtent
  /// <summary>
  /// The success flag is dropped, so callers see Size.Empty when measuring fails.
  /// </summary>
  public Size GetTextExtent(HDC hdc, string text) {
    Size size;
    GetTextExtent(hdc, text, out size);
    return size;
  } // GetTextExtent
  public Size GetTextExtent(HDC hdc, string text, IntPtr hfont) {
    IntPtr hfontPrior = hdc.SelectObject(hfont);
    try {
      return GetTextExtent(hdc, text);
    } finally {
      hdc.SelectObject(hfontPrior);
    }
  } // GetTextExtent
  public Size GetTextExtent(HDC hdc, string text, Font font) {
    if (font == null)
      throw new ArgumentNullException("font");
    IntPtr hfont = font.ToHfont();
    try {
      return GetTextExtent(hdc, text, hfont);
    } finally {
      NativeMethods.DeleteObject(hfont);
    }
  } // GetTextExtent
  public Size GetTextExtent(Graphics graphics, string text) {
    return GetTextExtent(graphics, text, CodeRush.VSSettings.PlainText.IsBold);
  } // GetTextExtent
  /// <summary>
  /// Borrows the Graphics object's device context for the measurement and always releases it, even
  /// when measuring throws.
  /// </summary>
  public Size GetTextExtent(Graphics graphics, string text, bool bold) {
    HDC hdcGraphics = (HDC)graphics.GetHdc();
    try {
      IntPtr hfont;
      if (!bold)
        hfont = RegularFont;
      else
        hfont = BoldFont;
      return GetTextExtent(hdcGraphics, text, hfont);
    } finally {
      graphics.ReleaseHdc((IntPtr)hdcGraphics);
    }
  } // GetTextExtent
  public Size GetTextExtent(string text) {
    return GetTextExtent(text, CodeRush.VSSettings.PlainText.IsBold);
  } // GetTextExtent
  /// <summary>
  /// Uses the cached regular or bold font and retries once with a fresh painter device context when
  /// the first measurement fails.
  /// </summary>
  public Size GetTextExtent(string text, bool bold) {
    IntPtr hfont;
    if (!bold)
      hfont = RegularFont;
    else
      hfont = BoldFont;
    Size result;
    if (!GetTextExtent(Painter.HDC, text, hfont, out result)) {
      Log.SendWarning("A problem occurred while calling TextView.GetTextExtent. Trying again with a new HDC...");
      Painter.InvalidateData();
      GetTextExtent(Painter.HDC, text, hfont, out result);
    }
    return result;
  } // GetTextExtent
  #endregion
  public bool GetTextRectangle(string text, int lineNumber, int offset, out Rectangle rectangle) {
    bool bold = CodeRush.VSSettings.PlainText.IsBold;
    return GetTextRectangle(text, lineNumber, offset, bold, out rectangle);
  } // GetTextRectangle
  /// <summary>
  /// When the position is not visible the rectangle still gets the text's size but starts at (0,0),
  /// and false is returned.
  /// </summary>
  public bool GetTextRectangle(string text, int lineNumber, int offset, bool bold, out Rectangle rectangle) {
    Point start;
    bool verifiedLocation = true;
    if (!GetPoint(lineNumber, offset, out start)) {
      Log.SendErrorWithStackTrace("TextView.GetTextRectangle failed because {{{0},{1}}} is not visible.", lineNumber, offset);
      start = Point.Empty;
      verifiedLocation = false;
    }
    Size size = GetTextExtent(text, bold);
    rectangle = new Rectangle(start, size);
    return verifiedLocation;
  } // GetTextRectangle
  /// <summary>
  /// Each Invalidate overload only marks areas for repaint; painting happens on the next WM_PAINT.
  /// An empty handle makes it do nothing.
  /// </summary>
  public override void Invalidate() {
    if (_Handle.IsEmpty) return;
    NativeMethods.RedrawWindow(this, RedrawWindowFlags.Invalidate);
  } // Invalidate
  public void Invalidate(Rectangle rect) {
    if (_Handle.IsEmpty || rect == Rectangle.Empty)
      return;
    NativeMethods.RedrawWindow(_Handle, (RECT)rect, RedrawWindowFlags.Invalidate);
  } // Invalidate
  public void Invalidate(Region rgn) {
    if (_Handle.IsEmpty) return;
    // The region is converted through the painter's Graphics object.
    IntPtr hrgn = rgn.GetHrgn(Graphics);
    NativeMethods.RedrawWindow((IntPtr)_Handle, IntPtr.Zero, hrgn, RedrawWindowFlags.Invalidate);
  } // Invalidate
  public void Invalidate(SourceRange range) {
    if (range == SourceRange.Empty)
      return;
    Invalidate(GetRectangleFromRange(range));
  } // Invalidate
  public void Invalidate(LanguageElement element) {
    if (_Handle.IsEmpty || element == null)
      return;
    Invalidate(GetRectangleFromLanguageElement(element));
  } // Invalidate
  public void Invalidate(EnvDTE.TextPoint textPoint, int width, int height) {
    if (textPoint == null)
      return;
    Invalidate(textPoint.Line, textPoint.LineCharOffset, width, height);
  } // Invalidate
  /// <summary>
  /// Centres a width by height box on the point, moved down by half a line. Example: point
  /// (100,30), LineHeight 16, width 10 and height 6 give (95,35,10,6). Positions not visible are
  /// ignored.
  /// </summary>
  public void Invalidate(int lineNumber, int offset, int width, int height) {
    if (!LineOffsetIsVisible(lineNumber, offset))
      return;
    Point point = GetPoint(lineNumber, offset);
    point.Y += (LineHeight / 2);
    Invalidate(new Rectangle(point.X - (width / 2), point.Y - (height / 2), width, height));
  } // Invalidate
  public void OverlayText(Graphics graphics, string text, int lineNumber, int offset, System.Drawing.Color textColor) {
    OverlayText(graphics, text, lineNumber, offset, textColor, CodeRush.VSSettings.PlainText.IsBold);
  } // OverlayText
  /// <summary>
  /// Draws the text at the position's top-left with the cached regular or bold font; positions not
  /// visible are logged and nothing is drawn.
  /// </summary>
  public void OverlayText(Graphics graphics, string text, int lineNumber, int offset, System.Drawing.Color textColor, bool bold) {
    Point start;
    if (!GetPoint(lineNumber, offset, out start)) {
      Log.SendErrorWithStackTrace("TextView.OverlayText failed because {{{0},{1}}} is not visible.", lineNumber, offset);
      return;
    }
    if (!bold)
      DrawString(graphics, text, start, RegularFont, textColor);
    else
      DrawString(graphics, text, start, BoldFont, textColor);
  } // OverlayText
  public void OverlayText(string text, int lineNumber, int offset, System.Drawing.Color textColor) {
    OverlayText(text, lineNumber, offset, textColor, CodeRush.VSSettings.PlainText.IsBold);
  } // OverlayText
  public void OverlayText(string text, int lineNumber, int offset, System.Drawing.Color textColor, bool bold) {
    Point start;
    if (!GetPoint(lineNumber, offset, out start)) {
      Log.SendErrorWithStackTrace("TextView.OverlayText failed because {{{0},{1}}} is not visible.", lineNumber, offset);
      return;
    }
    if (!bold)
      DrawString(text, start, RegularFont, textColor);
    else
      DrawString(text, start, BoldFont, textColor);
  } // OverlayText
  public void OverlayText(string text, int lineNumber, int offset, DevExpress.ZenmeRix.Platform.Drawing.Color textColor, bool bold) {
    System.Drawing.Color gdiColor = GdiUtils.ToGdiColor(textColor);
    OverlayText(text, lineNumber, offset, gdiColor, bold);
  }
  public void Repaint() {
    Painter.Repaint();
  } // Repaint
  public void Repaint(Rectangle rect) {
    if (_Handle.IsEmpty) return;
    // UpdateNow forces the paint to happen before the call returns, unlike Invalidate.
    NativeMethods.RedrawWindow(_Handle, (RECT)rect, RedrawWindowFlags.Invalidate | RedrawWindowFlags.UpdateNow);
  } // Repaint
  public void Repaint(SourceRange range) {
    if (range == SourceRange.Empty)
      return;
    Repaint(GetRectangleFromRange(range));
  } // Repaint
  public void Repaint(LanguageElement element) {
    if (_Handle.IsEmpty || element == null)
      return;
    Repaint(GetRectangleFromLanguageElement(element));
  } // Repaint
  /// <summary>
  /// Uses the same centring as Invalidate(line, offset, width, height), but does not check first
  /// that the position is visible.
  /// </summary>
  public void Repaint(EnvDTE.TextPoint textPoint, int width, int height) {
    if (textPoint == null)
      return;
    Point point = GetPoint(textPoint.Line, textPoint.LineCharOffset);
    point.Y += (LineHeight / 2);
    Repaint(new Rectangle(point.X - (width / 2), point.Y - (height / 2), width, height));
  } // Repaint
  /// <summary>
  /// Shows a WinForms ContextMenu at a client point through the native popup API. The menu's
  /// non-public OnPopup and OnCollapse handlers are called by reflection around it, and the caret
  /// is hidden meanwhile. ReturnCommand makes the call return the chosen command id instead of
  /// posting it. The matching item is then found and clicked, and a dismissed menu returns 0, so
  /// nothing is clicked.
  /// </summary>
  public void ShowMenu(ContextMenu menu, int clientX, int clientY) {
    if (menu == null)
      return;
    System.Drawing.Point screenPoint = (System.Drawing.Point)NativeMethods.ClientToScreen(this, (POINT)new System.Drawing.Point(clientX, clientY));
    menu.GetType().InvokeMember("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, menu, new object[] { EventArgs.Empty });
    NativeMethods.HideCaret(this);
    int itemId;
    try {
      itemId = NativeMethods.TrackPopupMenuEx(menu.Handle, TrackPopupMenuConstants.Vertical | TrackPopupMenuConstants.ReturnCommand,
        screenPoint.X, screenPoint.Y, this);
    } finally {
      menu.GetType().InvokeMember("OnCollapse", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, menu, new object[] { EventArgs.Empty });
      NativeMethods.ShowCaret(this);
    }
    if (itemId != 0) {
      foreach (MenuItem item in menu.MenuItems) {
        MenuItem clickedItem = GetMenuItem(item, itemId);
        if (clickedItem != null) {
          clickedItem.PerformClick();
          break;
        }
      } // foreach
    }
  } // ShowMenu
  /// <summary>
  /// The menu opens at the bottom-left corner of the tile.
  /// </summary>
  public void ShowMenu(ContextMenu menu, Tile tile) {
    if (tile != null)
      ShowMenu(menu, tile.Bounds.Left, tile.Bounds.Bottom);
  } // ShowMenu
  public void HighlightCode(int startLine, int startOffset, int endLine, int endOffset, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor) {
    HighlightCode(startLine, startOffset, startOffset, endLine, endOffset, endOffset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
  } // HighlightCode
  public void HighlightCode(LanguageElement element, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor) {
    HighlightCode(element.StartLine, element.StartOffset, element.EndLine, element.EndOffset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
  } // HighlightCode
  public void HighlightCode(SourceRange range, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor) {
    HighlightCode(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, codeEdgeLineColor, fillColor, whiteSpaceBorderColor);
  } // HighlightCode
  /// <summary>
  /// Draws a highlight from a first-line range to a last-line range; nothing is drawn when either
  /// end line is inside a collapsed region. One line gives a plain rectangle from the first start
  /// to the last end offset. Several lines give the eight-point outline from BuildHighlightPath,
  /// filled and bordered, with code-edge strokes along the start and the end.
  /// </summary>
  public void HighlightCode(int startLine, int firstStartOffset, int firstEndOffset, int endLine, int endLineStartOffset, int endLineEndOffset, Color codeEdgeLineColor, Color fillColor, Color whiteSpaceBorderColor) {
    if (Lines.InCollapsedRegion(startLine) || Lines.InCollapsedRegion(endLine))
      return;
    Rectangle firstRect = GetRectangleFromRangeOnLine(startLine, firstStartOffset, firstEndOffset);
    Rectangle secondRect;
    bool forceRect = (startLine == endLine);
    if (forceRect) {
      firstRect = GetRectangleFromRangeOnLine(startLine, firstStartOffset, endLineEndOffset);
      secondRect = firstRect;
    } else
      secondRect = GetRectangleFromRangeOnLine(endLine, endLineStartOffset, endLineEndOffset);
    // This block handles the filling, and whitespace border drawing
    if (whiteSpaceBorderColor != System.Drawing.Color.Empty || fillColor != System.Drawing.Color.Empty) {
      GraphicsPath path = BuildHighlightPath(firstRect, secondRect, forceRect);
      if (fillColor != System.Drawing.Color.Empty) {
        Brush brush = new SolidBrush(fillColor);
        Graphics.FillPath(brush, path);
      }
      Pen pen = null;
      if (whiteSpaceBorderColor != System.Drawing.Color.Empty)
        pen = new Pen(whiteSpaceBorderColor, 1.0f);
      // On a single line the 2-pixel code-edge pen takes the place of the whitespace border pen,
      // so the box is outlined in the code-edge color.
      if (forceRect && codeEdgeLineColor != System.Drawing.Color.Empty)
        pen = new Pen(codeEdgeLineColor, 2.0f);
      if (pen != null)
        Graphics.DrawPath(pen, path);
    }
    // This block handles drawing of the code-edge-line
    if (!forceRect && codeEdgeLineColor != System.Drawing.Color.Empty) {
      int lineheight = LineHeight;
      int secondLineTop = secondRect.Bottom - lineheight;
      int firstLineBottom = firstRect.Top + lineheight;
      Pen pen = new Pen(codeEdgeLineColor, 2.0f);
      if (firstRect.Left != firstRect.Right)
        Graphics.DrawLine(pen, firstRect.Left, firstRect.Top + 2, firstRect.Right - 1, firstRect.Top + 2);
      Graphics.DrawLine(pen, firstRect.Left, firstRect.Top + 2, firstRect.Left + 1, firstLineBottom + 2);
      if (secondRect.Left != secondRect.Right)
        Graphics.DrawLine(pen, secondRect.Left, secondRect.Bottom - 2, secondRect.Right - 1, secondRect.Bottom - 2);
      Graphics.DrawLine(pen, secondRect.Right - 1, secondRect.Bottom - 2, secondRect.Right - 1, secondLineTop - 4);
    }
  } // HighlightCode
  public void SetFullClipRegion() {
    Painter.SetFullClipRegion();
  } // SetFullClipRegion
  #endregion
  #region Optional Methods (Optimization)
  /// <summary>
  /// Line changes can move where text starts, so the gutter is recalculated on next use.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public override void InvalidateTopAndBottomLines() {
    base.InvalidateTopAndBottomLines();
    _GutterValid = false;
  } // InvalidateTopAndBottomLines
  public override void InvalidateSizeData() {
    base.InvalidateSizeData();
    _GutterValid = false;
  } // InvalidateSizeData
  /// <summary>
  /// Calls can nest: only the first LockView locks the painter and only the matching last
  /// UnlockView unlocks it, so every LockView needs exactly one UnlockView.
  /// </summary>
  public override void LockView() {
    _LockViewCount++;
    if (_LockViewCount == 1)
      Painter.Lock();
  } // LockView
  public override void UnlockView() {
    UnlockView(true);
  } // UnlockView
  public override void UnlockView(bool invalidate) {
    _LockViewCount--;
    if (_LockViewCount == 0) {
      // Caches are dropped before the painter unlocks, so anything drawn after unlocking uses
      // fresh measurements.
      InvalidateAllData();
      Painter.Unlock(invalidate);
    }
  } // UnlockView
  #endregion
  #region XPoint Methods
  /// <summary>
  /// Converts a client point by whole lines and columns. Example: Y 45 with LineHeight 15 gives
  /// display line offset 3. X 100 with a left margin of 40 and ColumnWidth 8 gives tab column
  /// (60/8)+1 = 8, which is then mapped to a character offset that accounts for tabs.
  /// </summary>
  public override void GetLineAndColumn(System.Drawing.Point clientPoint, out int line, out int column) {
    line = LineOffsetToLineNumber(clientPoint.Y / LineHeight);
    int tabColumn = ((clientPoint.X - GetLeftMarginOffset()) / ColumnWidth) + 1;
    column = TextDocument.TabColumnToOffset(line, tabColumn);
  } // GetLineAndColumn
  public override int GetColumnFromLineAndXCoordinate(int line, double xCoordinate) {
    int tabColumn = ((Convert.ToInt32(xCoordinate) - GetLeftMarginOffset()) / ColumnWidth) + 1;
    return TextDocument.TabColumnToOffset(line, tabColumn);
  } // GetColumnFromLineAndXCoordinate
  /// <summary>
  /// Each bound is the character offset of the first visible line where the tab column can be
  /// mapped, scanning from the top; it stays -1 when no line maps. The right column is the first
  /// one past the visible width, for example 800/8+1 = 101.
  /// </summary>
  public override void GetDisplayLeftAndRightColumns(out int left, out int right) {
    int firstLine = DisplayTopLine;
    int lastLine = BottomLine;
    left = -1;
    right = -1;
    // first get the left column.
    for (int i = firstLine; i <= lastLine; i++) {
      left = TextDocument.TabColumnToOffset(i, 1);
      if (left != -1) break;
    }
    int lastColumn = (Width / ColumnWidth) + 1;
    // then get the right column.
    for (int i = firstLine; i <= lastLine; i++) {
      right = TextDocument.TabColumnToOffset(i, lastColumn);
      if (right != -1) break;
    }
  } // GetDisplayLeftAndRightColumns
  public override void GetLineAndColumnUnderMouse(out int line, out int column) {
    System.Drawing.Point screenPoint = Cursor.Position;
    System.Drawing.Point clientPoint = ToClientPoint(screenPoint);
    GetLineAndColumn(clientPoint, out line, out column);
  } // GetLineAndColumnUnderMouse
  public override System.Drawing.Point ToClientPoint(System.Drawing.Point screenPoint) {
    return (System.Drawing.Point)NativeMethods.ScreenToClient(_Handle, (POINT)screenPoint);
  } // ToClientPoint
  public override System.Drawing.Point ToScreenPoint(System.Drawing.Point clientPoint) {
    return (System.Drawing.Point)NativeMethods.ClientToScreen(_Handle, (POINT)clientPoint);
  } // ToScreenPoint
  #endregion
  #region Additional Methods
  public override void Activate() {
    SetFocus();
  } // Activate
  public override void ShowCaret() {
    NativeMethods.ShowCaret(this);
  } // ShowCaret
  public override void HideCaret() {
    NativeMethods.HideCaret(this);
  } // HideCaret
  /// <summary>
  /// The line argument is ignored; every line uses the same 1-based left column from the scroll
  /// position.
  /// </summary>
  public override int GetDisplayLeftColumn(int line) {
    return DisplayLeftColumn;
  } // GetDisplayLeftColumn
  public override ElementFrameGeometry CalculateGeometry(SourceRange range, CodePoint startFraction, CodePoint endFraction) {
    return GdiRangeBinding.CalculateGeometry(this, range, startFraction, endFraction);
  } // CalculateGeometry
  public override DevExpress.ZenmeRix.Platform.Drawing.Image GetTextViewImage() {
    // The capture starts at (1,1) and uses the full client width and height.
    Rect rectangle = new Rect(1, 1, Width, Height);
    return GetTextViewImage(rectangle);
  } // GetTextViewImage
  public override DevExpress.ZenmeRix.Platform.Drawing.Image GetTextViewImage(Rect rectangle) {
    Rectangle nativeRect = new Rectangle((int)rectangle.X, (int)rectangle.Y, (int)rectangle.Width, (int)rectangle.Height);
    Bitmap textImage = GetImage(nativeRect);
    if (textImage == null)
      return null;
    return new DevExpress.ZenmeRix.Platform.Drawing.Image(textImage);
  } // GetTextViewImage
  public override Rect GetRectangleFromSourceRange(SourceRange sourceRange) {
    return Rect.ConvertFrom(GetRectangleFromRange(sourceRange));
  } // GetRectangleFromSourceRange
  /// <summary>
  /// Returns -1 for both offsets.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public override void GetCollapsedRegionOffsets(out double xOffset, out double yOffset) {
    xOffset = -1;
    yOffset = -1;
  } // GetCollapsedRegionOffsets
  #endregion
  #region Invoke Implementation
  /// <summary>
  /// Asynchronously executes the specified delegate within the UI thread of the TextView.
  /// </summary>
  /// <param name="method">The delegate to invoke within the UI thread of the TextView.</param>
  /// <param name="args">List of optional arguments to pass along.</param>
  public IAsyncResult BeginInvoke(Delegate method, params object[] args) {
    // The returned object is the queued InvokeCallbackEntry; pass it to EndInvoke on the same
    // view.
    return (IAsyncResult)MarshalledInvoke(method, args, false);
  } // BeginInvoke
  public IAsyncResult BeginInvoke(Delegate method) {
    return BeginInvoke(method, null);
  } // BeginInvoke
  /// <summary>
  /// Waiting on the view thread would block the message loop that has to run the entry, so there
  /// the queue is drained in place instead. Other threads block on the wait handle. The stored
  /// exception is rethrown, otherwise the return value is given back.
  /// </summary>
  public object EndInvoke(IAsyncResult result) {
    if (result == null)
      throw new ArgumentNullException("result");
    InvokeCallbackEntry entry = result as InvokeCallbackEntry;
    // Rejects results from other views or other IAsyncResult implementations.
    if (entry == null || entry.m_Owner != this)
      throw new ArgumentException("IAsyncResult instance did not originate from this TextView.", "result");
    if (!entry.IsCompleted) {
      if (OnTextViewThread())
        InvokeMarshalledCallbacks();
      else
        entry.AsyncWaitHandle.WaitOne();
    }
    if (entry.m_Exception != null)
      throw entry.m_Exception;
    return entry.m_ReturnValue;
  } // EndInvoke
  /// <summary>
  /// Synchronously executes the specified delegate within the UI thread of the TextView.
  /// </summary>
  /// <param name="method">The delegate to invoke within the UI thread of the TextView.</param>
  /// <param name="args">List of optional arguments to pass along.</param>
  public object Invoke(Delegate method, params object[] args) {
    return MarshalledInvoke(method, args, true);
  } // Invoke
  public object Invoke(Delegate method) {
    return Invoke(method, null);
  } // Invoke
  /// <summary>
  /// Indicates whether the caller must call Invoke
  /// (for Windows Forms controls) when invoking a method, since the caller
  /// is on a different thread than the one the windowless control was created on.
  /// </summary>
  public bool InvokeRequired {
    get {
      return !OnTextViewThread();
    }
  } // InvokeRequired
  #endregion
  #endregion
  #region Internal Members
  #region Internal Variables
  private WindowSubClasser _SubClass;
  /// <summary>
  /// Nesting depth of LockView calls; zero means the view is not locked.
  /// </summary>
  private int _LockViewCount;
  /// <summary>
  /// Last client size seen on WM_WINDOWPOSCHANGED, used to detect real resizes.
  /// </summary>
  private int _OldHeight;
  private int _OldWidth;
  internal HWND _Handle;
  internal TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
  /// <summary>
  /// Coordinates of the last processed mouse move, used to drop duplicate moves, or the sentinel
  /// from ResetMouseMoveCoordinates.
  /// </summary>
  internal int _LastMouseMoveX;
  internal int _LastMouseMoveY;
  /// <summary>
  /// Set on leave and cleared on the next move, which then raises MouseEnter.
  /// </summary>
  internal bool _MouseIsOutsideWindow;
  /// <summary>
  /// Guards _BoldFont, _RegularFont and _AverageCharWidth; cleared by InvalidateAllData.
  /// </summary>
  internal bool _FontsValid;
  internal IntPtr _BoldFont;
  internal IntPtr _RegularFont;
  internal int _AverageCharWidth;
  internal int _SpaceWidth;
  /// <summary>
  /// Guards _GutterRect; cleared whenever size, top/bottom lines or all data are invalidated.
  /// </summary>
  internal bool _GutterValid;
  internal Rectangle _GutterRect;
  internal EditorCharacterTypingEventArgs _EditorCharacterTypingArgs;
  internal EditorCharacterTypedEventArgs _EditorCharacterTypedArgs;
  internal EditorMouseEventArgs _EditorMouseDownArgs;
  internal EditorMouseEventArgs _EditorMouseDoubleClickArgs;
  internal EditorEventArgs _EditorMouseEnterArgs;
  internal EditorMouseHoverEventArgs _EditorMouseHoverArgs;
  internal EditorEventArgs _EditorMouseLeaveArgs;
  internal EditorEventArgs _EditorSizeChangedArgs;
  internal EditorMouseEventArgs _EditorMouseMoveArgs;
  internal EditorMouseEventArgs _EditorMouseUpArgs;
  internal EditorMouseEventArgs _EditorMouseWheelArgs;
  internal EditorSetCursorEventArgs _EditorSetCursorArgs;
  internal EditorScrolledEventArgs _EditorScrolledArgs;
  internal TextViewPainter _Painter;
  internal TileCollection _TileCollection;
  internal Tile _ActiveTile;
  /// <summary>
  /// Set on a right-button down that reaches the global event and consumed by the next OnMouseUp.
  /// </summary>
  internal bool _RightMouseButtonDown;
  private bool _CancelMouseHover;
  internal bool _HasFocus;
  #endregion
  #endregion
  #region IWin32Window Members
  public IntPtr Handle {
    get {
      return _Handle.Handle;
    }
  } // Handle
  #endregion

  public override int Width {
    get {
      return _Handle.ClientRect.Width;
    }
  }

  public override int Height {
    get {
      return _Handle.ClientRect.Height;
    }
  }

  public Tile ActiveTile { get { return _ActiveTile; } }

  /// <summary>
  /// The cached column from the scroll position is zero-based; adding 1 gives the 1-based column
  /// used elsewhere.
  /// </summary>
  public int DisplayLeftColumn {
    get {
      if (!CachedCoordinatesValid)
        CalcCoordinates();
      return CachedDisplayLeftColumn + 1;
    }
  }

  private enum CheckHandleResult {
    ValidHandleFound = 0,
    InvalidHandleFound = 1,
    NoHandleFound = 2
  }
} // TextView
} // namespace
#pragma warning restore 0618
