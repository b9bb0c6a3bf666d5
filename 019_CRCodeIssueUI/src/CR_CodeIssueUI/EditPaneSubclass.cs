/*
 * Subclasses a native editor pane window so it can make room for issue bars and paint them: a thin
 * view strip left of the text, a document bar beside the vertical scroll bar, an optional project
 * bar along the bottom, and a summary light. WndProc drives the work. Layout and size messages
 * find the child windows again and move them through SizeChildWindows, which also computes the bar
 * rectangles. Paint messages draw the bars over the pane through cached double buffers, and mouse
 * messages are hit-tested against the same rectangles to open hints and, after startup timers see
 * the cursor rest, zoom windows. Add must be called to attach the subclass; Remove detaches it and
 * puts the children back through ResetChildWindows.
 */
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace CR_CodeIssueUI {
  public class EditPaneSubclass : NativeWindow, ICodeIssueManager {
    /// <summary>
    /// Custom message value handled in WndProc like a layout request: after default processing it
    /// forces the child windows to be collected again and laid out anew.
    /// </summary>
    private const int WM_LayoutRequest = 0x1054;
    /// <summary>
    /// These rectangles are computed by SizeChildWindows in client coordinates of the subclassed
    /// pane and are used both for painting and for mouse hit-testing.
    /// </summary>
    private Rectangle _ViewIssuesRect;
    private Rectangle _DocumentIssuesRect;
    private Rectangle _DocumentSummaryLightRect;
    private Rectangle _SolutionIssuesRect;
    private Rectangle _SplitterRect;
    private Rectangle _BottomRightRect;
    /// <summary>
    /// Handle of the subclassed pane; cleared on WM_NCDESTROY, after which ResetChildWindows and
    /// SizeChildWindows return without doing anything.
    /// </summary>
    private HWND _VSEditPane;
    private HWND _HorizontalScrollbar;
    /// <summary>
    /// Child handles filled in by GetChildWindows; any of them may be HWND.Empty when that child is
    /// absent, and Move ignores empty handles.
    /// </summary>
    private HWND _TextEditPane;
    private HWND _VerticalScrollbar;
    private HWND _RsErrorStripe;
    private HWND _JcErrorStripe;
    private HWND _KWErrorStripe;
    private HWND _KWErrorStripeGap;
    /// <summary>
    /// Stays true until a collection pass finds a text edit pane, and is set again by every layout
    /// request message.
    /// </summary>
    private bool _NeedToCollectChildWindows = true;
    /// <summary>
    /// False means the cached gap or solution bitmap must be redrawn on the next paint; WM_SIZE and
    /// the InvalidateDocumentIssuesBuffer and InvalidateSolutionIssuesBuffer methods clear these
    /// flags.
    /// </summary>
    private bool _DocumentIssuesBufferIsOk;
    private bool _SolutionIssuesBufferIsOk;
    private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
    /// <summary>
    /// While true, GetMousePosition(Message) reports OutsideTextView, and the next WM_MOUSEMOVE
    /// calls TrackMouseEvent again so that a WM_MOUSELEAVE arrives when the cursor leaves.
    /// </summary>
    private bool _MouseIsOutsideWindow = true;
    private Timer _MouseEnterAnimation;
    private Timer _MouseLeaveAnimation;
    private Timer _DocumentBarStartupTimer;
    private Timer _SolutionBarStartupTimer;
    /// <summary>
    /// Distance from the text pane's top to the vertical scroll bar's top, measured in
    /// SizeChildWindows before any child is moved, then reused as the vertical offset for the
    /// scroll bar and KW stripe.
    /// </summary>
    private int _VsSplitterButtonHeight;
    private ICodeIssueHint _CodeIssueHint;
    /// <summary>
    /// Whether the cursor is already inside the document bar; a document zoom window fades in only
    /// on the first show after the cursor enters the bar.
    /// </summary>
    private bool _CursorInsideDocumentBar;
    /// <summary>
    /// Cursor screen position sampled by the startup timers; a zoom window opens only when two
    /// consecutive samples are equal and inside the bar.
    /// </summary>
    private Point _MousePosition;
    private int _DocumentBarStartupTimerHoverTries;
    private int _SolutionBarStartupTimerHoverTries;
    /// <summary>
    /// Pending arguments for the document bar zoom window, set by ShowDocumentBarZoomWindow and
    /// cleared once the timer shows the window or gives up.
    /// </summary>
    private DocumentBarZoomWindowSettings _DocumentBarZoomWindowSettings;
    /// <summary>
    /// The document and solution bars each use two buffers: the first caches the costly issue
    /// painting, and each paint copies it into the second, which gets any per-paint drawing before
    /// it is rendered to the screen. The view and summary buffers are redrawn in full on every
    /// paint.
    /// </summary>
    private DoubleBuffer _DocumentIssuesBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private DoubleBuffer _DocumentIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private DoubleBuffer _ViewIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private DoubleBuffer _SolutionIssuesBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private DoubleBuffer _SolutionIssuesDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private DoubleBuffer _DocumentSummaryDoubleBuffer = DoubleBuffer.Create(Rectangle.Empty);
    private BaseCodeIssue _LastViewIssue = null;
    /// <summary>
    /// Region that was under the cursor at the last mouse message; used to send leave and enter
    /// pairs, to choose the hint kind and to pick the cursor shape.
    /// </summary>
    MousePosition _LastMousePosition = MousePosition.OutsideTextView;
    private LanguageElement _LastSolutionElement = null;
    private SourceFile _ActiveSolutionElementFile = null;
    private bool _ShowProjectBar;
    /// <summary>
    /// Static, so the summary light placement is shared by every instance.
    /// </summary>
    private static SummaryLightPosition _SummaryLightPosition = SummaryLightPosition.BottomRight;
    private static bool _PositionSummaryLightBetweenScrollBars = true;
    /// <summary>
    /// -1 means no gap; OnDocumentIssuesMouseLeave resets it to -1.
    /// </summary>
    private int _LastDocumentGapNumber = -1;
    /// <summary>
    /// Issues shown most recently for the document bar, compared with the next hit so the zoom
    /// window is not reopened for the same set.
    /// </summary>
    private CodeIssue[] _LastIssuesAtLine;
    /// <summary>
    /// Set by Remove; makes TextView return null and makes the startup timer ticks return at once.
    /// </summary>
    private bool _Removed;
    /// <summary>
    /// Creates the subclass with the project bar shown.
    /// </summary>
    public EditPaneSubclass(HWND vsEditPane) : this(vsEditPane, true) { }
    public EditPaneSubclass(HWND vsEditPane, bool showProjectBar) {
      _VSEditPane = vsEditPane;
      _ShowProjectBar = showProjectBar;
      // Reused mouse tracking request; its Window is set from HandleMouseMove, once the handle has
      // been assigned.
      _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
      _TrackMouseEventRequestArgs.Initialize();
    }
    /// <summary>
    /// True when either existing scroll bar is one pixel or less wide or high; both layout methods
    /// then leave the children as they are. A missing bar (HWND.Empty) never counts as empty.
    /// </summary>
    private static bool ScrollBarsEmpty(HWND verticalScrollbar, HWND horizontalScrollbar) {
      return (verticalScrollbar != HWND.Empty && (verticalScrollbar.WindowRect.Width <= 1 || verticalScrollbar.WindowRect.Height <= 1))
      || (horizontalScrollbar != HWND.Empty && (horizontalScrollbar.WindowRect.Width <= 1 || horizontalScrollbar.WindowRect.Height <= 1));
    }
    /// <summary>
    /// Resizes and moves a child in parent client coordinates without changing z-order or
    /// activating it; an empty handle is skipped, so callers can pass optional stripes without
    /// checking first.
    /// </summary>
    static void Move(HWND childWindow, int x, int y, int width, int height) {
      if (childWindow == HWND.Empty)
        return;
      NativeMethods.SetWindowPos(childWindow, HWND.Empty, x, y, width, height, WindowPosFlags.NoZOrder | WindowPosFlags.NoActivate);
    }
    void StartLocatorBeacon(TextView textView, int line, int offset) {
      if (textView == null)
        return;
      if (line > 0 && line < textView.Lines.Count) {
      }
    }
    /// <summary>
    /// Brings a source point into view and puts the caret on it. Points the view cannot hold are
    /// ignored: the line must lie in 1..Lines.Count-1 and the offset in 1..length of that line.
    /// </summary>
    void JumpTo(SourcePoint pos) {
      if (pos.IsEmpty)
        return;
      TextView textView = TextView;
      if (textView == null)
        return;
      int line = pos.Line;
      if (line <= 0 || line >= textView.Lines.Count)
        return;
      int offset = pos.Offset;
      int lineEndOffset = textView.LengthOfLine(line);
      if (offset <= 0 || offset > lineEndOffset)
        return;
      textView.ShowText(pos);
      textView.CenterLine(line);
      textView.Caret.MoveTo(line, offset);
      StartLocatorBeacon(textView, line, offset);
    }
    /// <summary>
    /// Compares two issue arrays, treating null as empty, so null and a zero-length array count as
    /// unchanged. Different lengths mean a change; otherwise pairs are compared by position, and a
    /// pair is the same when it is one object or has equal Message and Range. Order matters: [A, B]
    /// against [B, A] is a change unless A and B match on both.
    /// </summary>
    private bool IssuesSetWasChanged(CodeIssue[] oldSet, CodeIssue[] newSet) {
      int oldSetSize = oldSet == null ? 0 : oldSet.Length;
      int newSetSize = newSet == null ? 0 : newSet.Length;
      if (oldSetSize != newSetSize)
        return true;
      for (int i = 0; i < oldSetSize; i++) {
        CodeIssue oldIssue = oldSet[i];
        CodeIssue newIssue = newSet[i];
        if (oldIssue != newIssue) {
          if (oldIssue.Message != newIssue.Message || oldIssue.Range != newIssue.Range) {
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Walks the direct children of the pane from the first child along NextSibling and sorts them
    /// by class name or window text into the out parameters; each out value starts empty, so absent
    /// children come back as HWND.Empty.
    /// </summary>
    void GetChildWindows(
        out HWND textEditPane,
        out HWND codeSmellWindow,
        out HWND errorWarningColumn,
        out HWND bottomRightPanel,
        out HWND verticalScrollbar,
        out HWND horizontalScrollbar,
        out HWND rsErrorStripe,
        out HWND jcErrorStripe,
        out HWND kwErrorStripe,
        out HWND kwErrorStripeGap) {
      HWND childWindow = _VSEditPane.GetWindow(WindowRelationship.FirstChild);
      HWND scrollbarWindow0 = HWND.Empty;
      HWND scrollbarWindow1 = HWND.Empty;
      rsErrorStripe = HWND.Empty;
      jcErrorStripe = HWND.Empty;
      kwErrorStripe = HWND.Empty;
      kwErrorStripeGap = HWND.Empty;
      errorWarningColumn = HWND.Empty;
      codeSmellWindow = HWND.Empty;
      bottomRightPanel = HWND.Empty;
      textEditPane = HWND.Empty;
      verticalScrollbar = HWND.Empty;
      horizontalScrollbar = HWND.Empty;
      while (childWindow != HWND.Empty) {
        if (childWindow.ClassName == "VsTextEditPane") {
          textEditPane = childWindow;
        } else if (childWindow.ClassName == "ScrollBar") {
          if (scrollbarWindow0 == HWND.Empty)
            scrollbarWindow0 = childWindow;
          else
            scrollbarWindow1 = childWindow;
        } else if (childWindow.WindowText == "Error Stripe")
          rsErrorStripe = childWindow;
        else if (childWindow.WindowText == "Info Stripe" && childWindow.ClassName == "WindowsForms10.Window.23.app.0.378734a")
          jcErrorStripe = childWindow;
        else if (childWindow.ClassName == "KW_GUTTER")
          kwErrorStripe = childWindow;
        else if (childWindow.ClassName == "KW_GUTTER_GAP")
          kwErrorStripeGap = childWindow;
        else {
          // Children that fit no slot are logged as warnings with their class, text and bounds,
          // and are otherwise left alone.
          LogBase<DevExpress.CodeRush.Diagnostics.WindowsHooks.Log>.SendWarning(string.Format("Unknown window: {0}, Text = {1}, Rect = [{2}, {3}, {4}, {5}] Size = ({6}x{7})", childWindow.ClassName, childWindow.WindowText, childWindow.WindowRect.Left, childWindow.WindowRect.Top, childWindow.WindowRect.Right, childWindow.WindowRect.Bottom, childWindow.WindowRect.Width, childWindow.WindowRect.Height));
        }
        childWindow = childWindow.GetWindow(WindowRelationship.NextSibling);
      }
      // Orientation comes from the window style: when the lowest style bit is set the bar is taken
      // as vertical, otherwise as horizontal. When both bars have the same orientation the second
      // one takes that slot and the other slot stays empty.
      if (scrollbarWindow0 != HWND.Empty) {
        if ((NativeMethods.GetWindowLong(scrollbarWindow0, WindowFieldOffset.Style) & 0x00000001) == 0x00000001)
          verticalScrollbar = scrollbarWindow0;
        else
          horizontalScrollbar = scrollbarWindow0;
        if (scrollbarWindow1 != HWND.Empty) {
          if ((NativeMethods.GetWindowLong(scrollbarWindow1, WindowFieldOffset.Style) & 0x00000001) == 0x00000001)
            verticalScrollbar = scrollbarWindow1;
          else
            horizontalScrollbar = scrollbarWindow1;
        }
      }
    }
    void CollectChildWindowsIfNecessary() {
      if (!_NeedToCollectChildWindows)
        return;
      HWND codeSmellWindow;
      HWND bottomRightPanel;
      HWND errorWarningColumn;
      GetChildWindows(out _TextEditPane, out codeSmellWindow, out errorWarningColumn, out bottomRightPanel, out _VerticalScrollbar, out _HorizontalScrollbar, out _RsErrorStripe, out _JcErrorStripe, out _KWErrorStripe, out _KWErrorStripeGap);
      // Collection runs again on every call until a text edit pane is found, because the children
      // may not exist yet when the first messages arrive.
      _NeedToCollectChildWindows = _TextEditPane == HWND.Empty;
    }
    /// <summary>
    /// Lays the children out again without the added bars, as Remove does after releasing the
    /// subclass: the text pane starts at x 0 and takes all the width left of the vertical scroll
    /// bar and KW stripe. For an 800 pixel wide pane with a 17 pixel vertical bar and no stripes,
    /// the text pane and horizontal bar span 0..783 and the vertical bar sits at 783.
    /// </summary>
    public void ResetChildWindows() {
      if (DevExpress.CodeRush.Core.CodeRush.TextViews == null)
        return;
      if (_VSEditPane == HWND.Empty)
        return;
      CollectChildWindowsIfNecessary();
      if (ScrollBarsEmpty(_VerticalScrollbar, _HorizontalScrollbar) || _TextEditPane == HWND.Empty)
        return;
      RECT vsEditPaneRect = _VSEditPane.WindowRect;
      int vsEditPaneWidth = vsEditPaneRect.Width;
      int vsEditPaneHeight = vsEditPaneRect.Height;
      RECT textEditPaneRect = _TextEditPane.WindowRect;
      int horizontalScrollBarHeight = _HorizontalScrollbar == HWND.Empty ? 0 : _HorizontalScrollbar.WindowRect.Height;
      int verticalScrollBarWidth = ScrollBarWidth;
      // Starts from the height measured by the last SizeChildWindows and is replaced by the
      // difference of the two tops when the text pane now sits lower than the scroll bar.
      int splitterButtonHeight = _VsSplitterButtonHeight;
      if (textEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
        splitterButtonHeight = _VerticalScrollbar.WindowRect.Top - textEditPaneRect.Top;
      bool isSplit = false;
      TextView textView = TextView;
      // After Remove, TextView is null, so isSplit stays false during that final reset.
      if (textView != null && textView.GetOtherView() != null)
        isSplit = true;
      RECT kwStripeRect = new RECT();
      int kwErrorStripeWidth = 0;
      if (_KWErrorStripe != HWND.Empty) {
        kwStripeRect = _KWErrorStripe.WindowRect;
        kwErrorStripeWidth = kwStripeRect.Width;
      }

      RECT kwStripeGapRect = new RECT();
      int kwErrorStripeGapWidth = 0;
      if (_KWErrorStripeGap != HWND.Empty) {
        kwStripeGapRect = _KWErrorStripeGap.WindowRect;
        kwErrorStripeGapWidth = kwStripeGapRect.Width;
      }
      _SplitterRect = Rectangle.Empty;
      // The splitter offset is dropped when there is no vertical bar, when the view is split, or
      // when a KW stripe exists.
      if (_VerticalScrollbar == HWND.Empty || isSplit || kwErrorStripeWidth != 0)
        splitterButtonHeight = 0;
      RECT rsErrorStripeRect = new RECT();
      if (_RsErrorStripe != HWND.Empty)
        rsErrorStripeRect = _RsErrorStripe.WindowRect;
      RECT jcErrorStripeRect = new RECT();
      if (_JcErrorStripe != HWND.Empty)
        jcErrorStripeRect = _JcErrorStripe.WindowRect;
      // Width left for text once the Rs and Jc stripes, the vertical bar and the KW stripe are
      // taken away; the stripe widths are added back below when the text pane and bars are placed.
      int editPaneWidth = vsEditPaneWidth - rsErrorStripeRect.Width - jcErrorStripeRect.Width - verticalScrollBarWidth - kwErrorStripeWidth;
      int textEditPaneWidth = editPaneWidth;
      int textEditPaneHeight = vsEditPaneHeight - horizontalScrollBarHeight;
      int rsErrorStripeWidth = 0;
      int jcErrorStripeWidth = 0;
      int errorStripeWidth = 0;
      int actualTextEditPaneOffsetY = 0;
      if (rsErrorStripeRect.Width > 0)
        rsErrorStripeWidth = rsErrorStripeRect.Width;
      if (jcErrorStripeRect.Width > 0)
        jcErrorStripeWidth = jcErrorStripeRect.Width;
      errorStripeWidth = rsErrorStripeWidth + jcErrorStripeWidth;
      actualTextEditPaneOffsetY = splitterButtonHeight;
      // With a KW stripe, the offset is worked out again just for the stripe: it goes right of the
      // vertical bar and starts below the offset, and its gap window fills the corner under it at
      // the horizontal bar's height.
      if (kwErrorStripeWidth != 0) {
        splitterButtonHeight = _VsSplitterButtonHeight;
        if (textEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
          splitterButtonHeight = _VerticalScrollbar.WindowRect.Top - textEditPaneRect.Top;
        int kwStripeLeft = editPaneWidth + verticalScrollBarWidth;
        int kwStripeTop = actualTextEditPaneOffsetY + splitterButtonHeight;
        int kwStripeHeight = textEditPaneHeight - kwStripeTop;
        Move(_KWErrorStripe, kwStripeLeft, kwStripeTop, kwErrorStripeWidth, kwStripeHeight);
        if (kwErrorStripeGapWidth != 0)
          Move(_KWErrorStripeGap, editPaneWidth, textEditPaneHeight, kwErrorStripeWidth + kwErrorStripeGapWidth, horizontalScrollBarHeight);
      }
      // The text pane keeps its present vertical offset inside the pane.
      int textEditPaneOffsetY = _TextEditPane.WindowRect.Top - _VSEditPane.WindowRect.Top;
      Move(_TextEditPane, 0, textEditPaneOffsetY, textEditPaneWidth + errorStripeWidth, textEditPaneHeight);
      Move(_VerticalScrollbar, editPaneWidth + errorStripeWidth, actualTextEditPaneOffsetY, verticalScrollBarWidth, textEditPaneHeight - actualTextEditPaneOffsetY);
      Move(_HorizontalScrollbar, 0, textEditPaneHeight, textEditPaneWidth + errorStripeWidth, horizontalScrollBarHeight);
    }
    /// <summary>
    /// Computes every bar rectangle and moves the native children to make room for them. Returns
    /// false only when nothing could be laid out (no text views, no pane, collapsed scroll bars or
    /// no text pane); an exception is swallowed and still returns true. Example: an 800x600 pane,
    /// 17 pixel scroll bars, no stripes, project bar on, offsets 0: view strip (0,0,3,573), text
    /// pane at x 3 width 763, vertical bar at x 766, document bar (783,0,17,573), summary light
    /// (783,573,17,17) and project bar (0,590,800,10).
    /// </summary>
    private bool SizeChildWindows() {
      try {
        if (DevExpress.CodeRush.Core.CodeRush.TextViews == null)
          return false;
        if (_VSEditPane == HWND.Empty)
          return false;
        CollectChildWindowsIfNecessary();
        if (ScrollBarsEmpty(_VerticalScrollbar, _HorizontalScrollbar) || _TextEditPane == HWND.Empty)
          return false;
        // Measured before any Move call, so it reflects the pane's own placement of the scroll bar
        // rather than the one set here.
        if (_VerticalScrollbar != HWND.Empty && _TextEditPane != HWND.Empty) {
          if (_VerticalScrollbar.WindowRect.Top > _TextEditPane.WindowRect.Top) {
            _VsSplitterButtonHeight = _VerticalScrollbar.WindowRect.Top - _TextEditPane.WindowRect.Top;
          }
        }
        // The project bar takes 10 pixels of height when shown.
        int spaceBarHeight = _ShowProjectBar ? 10 : 0;
        RECT vsEditPaneRect = _VSEditPane.WindowRect;
        int vsEditPaneWidth = vsEditPaneRect.Width;
        int vsEditPaneHeight = vsEditPaneRect.Height;
        RECT textEditPaneRect = _TextEditPane.WindowRect;
        int textEditPaneOffsetY = textEditPaneRect.Top - vsEditPaneRect.Top;
        int horizontalScrollBarHeight = _HorizontalScrollbar == HWND.Empty ? 0 : _HorizontalScrollbar.WindowRect.Height;
        int verticalScrollBarWidth = ScrollBarWidth;
        // Width of the document bar and summary light: the vertical bar's width, else the
        // horizontal bar's height, else 17 pixels when neither bar exists.
        int bottomRightWidth = verticalScrollBarWidth;
        if (bottomRightWidth == 0) {
          bottomRightWidth = horizontalScrollBarHeight;
          if (bottomRightWidth == 0)
            bottomRightWidth = 17;
        }
        // The view issues strip is 3 pixels wide at the pane's left edge, and the text pane is
        // moved right by that amount.
        int viewIssuesWidth = 3;
        RECT rsErrorStripeRect = new RECT();
        if (_RsErrorStripe != HWND.Empty)
          rsErrorStripeRect = _RsErrorStripe.WindowRect;
        RECT jcErrorStripeRect = new RECT();
        if (_JcErrorStripe != HWND.Empty)
          jcErrorStripeRect = _JcErrorStripe.WindowRect;
        RECT kwStripeRect = new RECT();
        int kwErrorStripeWidth = 0;
        if (_KWErrorStripe != HWND.Empty) {
          kwStripeRect = _KWErrorStripe.WindowRect;
          kwErrorStripeWidth = kwStripeRect.Width;
        }
        RECT kwStripeGapRect = new RECT();
        if (_KWErrorStripeGap != HWND.Empty) {
          kwStripeGapRect = _KWErrorStripeGap.WindowRect;
          int kwErrorStripeGapWidth = kwStripeGapRect.Width;
        }

        // Going right from verticalScrollBarLeft the columns are: vertical bar, document bar
        // (bottomRightWidth), KW stripe; the text pane then loses 3 more pixels to the view strip
        // on its left.
        int editPaneWidth = vsEditPaneWidth - rsErrorStripeRect.Width - jcErrorStripeRect.Width;
        int verticalScrollBarLeft = editPaneWidth - verticalScrollBarWidth - bottomRightWidth - kwErrorStripeWidth;
        int textEditPaneWidth = verticalScrollBarLeft - viewIssuesWidth;
        // The text pane's height leaves room below it for the horizontal bar and the project bar.
        int textEditPaneHeight = vsEditPaneHeight - horizontalScrollBarHeight - spaceBarHeight - textEditPaneOffsetY;
        bool isSplit = false;
        TextView textView = TextView;
        if (textView != null && textView.GetOtherView() != null)
          isSplit = true;
        int actualTextEditPaneOffsetY = _VsSplitterButtonHeight;
        if (vsEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
          actualTextEditPaneOffsetY = _VerticalScrollbar.WindowRect.Top - vsEditPaneRect.Top;
        // Same rule as in ResetChildWindows: no offset without a vertical bar, in a split view or
        // with a KW stripe.
        if (_VerticalScrollbar == HWND.Empty || isSplit || kwErrorStripeWidth != 0)
          actualTextEditPaneOffsetY = 0;

        _ViewIssuesRect = new Rectangle(0, 0, viewIssuesWidth, textEditPaneHeight);
        _ViewIssuesDoubleBuffer.Relocate(_ViewIssuesRect);

        if (_ShowProjectBar) {
          // The project bar lies below the horizontal scroll bar across the whole width except the
          // KW stripe.
          _SolutionIssuesRect = new Rectangle(0, textEditPaneHeight + horizontalScrollBarHeight + textEditPaneOffsetY, editPaneWidth - kwErrorStripeWidth, spaceBarHeight);
          _SolutionIssuesBuffer.Relocate(_SolutionIssuesRect);
          _SolutionIssuesDoubleBuffer.Relocate(_SolutionIssuesRect);
        }

        int scrollBarAreaWidth = bottomRightWidth + verticalScrollBarWidth;
        // Kept so the document bar area can be invalidated at the end if its height changed.
        int oldHeight = _DocumentIssuesRect.Height;

        int actualScrollbarWidth = 0;
        int issuesBarTop = actualTextEditPaneOffsetY;
        int issuesBarHeight;
        int summaryLightHeight;
        int issuesBarOffsetX = verticalScrollBarLeft + verticalScrollBarWidth;

        // Summary light placement: None gives an empty light and a full-height bar. BottomRight
        // puts it below the bar in the corner between the scroll bars when a horizontal bar
        // exists, or inside the bar's bottom when it does not. Any other value puts it at the top
        // and pushes the bar down by its height.
        if (_SummaryLightPosition == SummaryLightPosition.None) {
          summaryLightHeight = 0;
          _DocumentSummaryLightRect = Rectangle.Empty;
        } else {
          summaryLightHeight = horizontalScrollBarHeight;
          if (summaryLightHeight == 0)
            summaryLightHeight = bottomRightWidth;
          int summaryLightY = textEditPaneHeight + textEditPaneOffsetY;
          if (_SummaryLightPosition == SummaryLightPosition.BottomRight) {
            if (horizontalScrollBarHeight > 0) {
              summaryLightY = textEditPaneHeight + textEditPaneOffsetY;
              // Adding the light's height back in the height formula keeps the bar as tall as the
              // text area, since the light sits below it.
              actualScrollbarWidth = summaryLightHeight;
            } else {
              summaryLightY = textEditPaneHeight - summaryLightHeight + textEditPaneOffsetY;
            }
          } else {
            summaryLightY = actualTextEditPaneOffsetY;
            issuesBarTop += summaryLightHeight;
          }
          _DocumentSummaryLightRect = new Rectangle(issuesBarOffsetX, summaryLightY, bottomRightWidth, summaryLightHeight);
          _DocumentSummaryDoubleBuffer.Relocate(_DocumentSummaryLightRect);
        }

        // In the 800x600 example: 573 - 0 - 17 + 17 + 0 = 573 pixels.
        issuesBarHeight = textEditPaneHeight - actualTextEditPaneOffsetY - summaryLightHeight + actualScrollbarWidth + textEditPaneOffsetY;
        _DocumentIssuesRect = new Rectangle(issuesBarOffsetX, issuesBarTop, bottomRightWidth, issuesBarHeight);
        _DocumentIssuesBuffer.Relocate(_DocumentIssuesRect);
        _DocumentIssuesDoubleBuffer.Relocate(_DocumentIssuesRect);

        // Corner under the vertical and document bars, filled with the margin colour; it is
        // replaced by the summary light rectangle when that setting is on and both scroll bars
        // exist, so the fill and the light share one place.
        _BottomRightRect = new Rectangle(verticalScrollBarLeft, textEditPaneHeight + textEditPaneOffsetY, scrollBarAreaWidth, horizontalScrollBarHeight);

        if (_PositionSummaryLightBetweenScrollBars && _SummaryLightPosition == SummaryLightPosition.BottomRight && verticalScrollBarWidth > 0 && horizontalScrollBarHeight > 0) {
          _BottomRightRect = _DocumentSummaryLightRect;
        }

        int errorStripeWidth;
        int vertScrollBarTop;

        int rsErrorStripeWidth = 0;
        if (rsErrorStripeRect.Width > 0)
          rsErrorStripeWidth = rsErrorStripeRect.Width;
        int jcErrorStripeWidth = 0;
        if (jcErrorStripeRect.Width > 0)
          jcErrorStripeWidth = jcErrorStripeRect.Width;
        errorStripeWidth = rsErrorStripeWidth + jcErrorStripeWidth;

        vertScrollBarTop = 0;
        // With Rs or Jc stripes present, the splitter area above the vertical bar becomes
        // _SplitterRect, which PaintSplitterRect fills, and the vertical bar starts below it.
        if (errorStripeWidth > 0) {
          _SplitterRect = new Rectangle(verticalScrollBarLeft, 0, verticalScrollBarWidth, actualTextEditPaneOffsetY);
          vertScrollBarTop = actualTextEditPaneOffsetY;
        }
        // The KW stripe goes right of the document bar, and its gap window goes below the stripe
        // at the horizontal bar's height.
        if (kwErrorStripeWidth != 0) {
          actualTextEditPaneOffsetY = _VsSplitterButtonHeight;
          if (textEditPaneRect.Top > _VerticalScrollbar.WindowRect.Top)
            actualTextEditPaneOffsetY = _VerticalScrollbar.WindowRect.Top - textEditPaneRect.Top;
          int kwStripeLeft = issuesBarOffsetX + bottomRightWidth;
          int kwStripeTop = vertScrollBarTop + actualTextEditPaneOffsetY;
          int kwStripeHeight = textEditPaneHeight - kwStripeTop;
          Move(_KWErrorStripe, kwStripeLeft, kwStripeTop, kwErrorStripeWidth, kwStripeHeight);
          if (_KWErrorStripeGap != HWND.Empty)
            Move(_KWErrorStripeGap, kwStripeLeft, kwStripeTop + kwStripeHeight, kwErrorStripeWidth, horizontalScrollBarHeight);
        }
        // The error stripe width is added to the text pane width and the vertical bar position, as
        // in ResetChildWindows; the horizontal bar also spans the view strip.
        Move(_TextEditPane, viewIssuesWidth, textEditPaneOffsetY, textEditPaneWidth + errorStripeWidth, textEditPaneHeight);
        Move(_VerticalScrollbar, verticalScrollBarLeft + errorStripeWidth, vertScrollBarTop, verticalScrollBarWidth, textEditPaneHeight - vertScrollBarTop + textEditPaneOffsetY);
        Move(_HorizontalScrollbar, 0, textEditPaneHeight + textEditPaneOffsetY, textEditPaneWidth + errorStripeWidth + viewIssuesWidth, horizontalScrollBarHeight);

        // Invalidates and erases the document bar only when its height changed, so stale drawing
        // is cleared without a full repaint on every layout.
        if (oldHeight != _DocumentIssuesRect.Height)
          NativeMethods.InvalidateRect(_VSEditPane, new RECT(_DocumentIssuesRect), true);
      } catch { }
      return true;
    }
    /// <summary>
    /// Runs after default WM_PAINT handling and draws the bars on the pane's own surface;
    /// exceptions are logged instead of leaving WndProc.
    /// </summary>
    private void PaintWindows() {
      try {
        CollectChildWindowsIfNecessary();
        using (var graphics = Graphics.FromHwnd(Handle)) {
          if (graphics == null)
            return;
          TextView textView = TextView;
          if (textView != null) {
            PaintAdorners(graphics, textView);
          }
        }
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
    }
    /// <summary>
    /// The summary light is painted last, so it lands over the corner fill when the two share a
    /// rectangle.
    /// </summary>
    private void PaintAdorners(Graphics graphics, TextView textView) {
      if (_ShowProjectBar)
        PaintSolutionIssues(graphics, textView);
      PaintViewIssues(graphics, textView);
      PaintDocumentIssues(graphics, textView);
      PaintBottomRightRect(graphics);
      PaintSplitterRect(graphics);
      PaintDocumentSummary(graphics, textView);
    }
    /// <summary>
    /// The solution issues are redrawn into the cache only when the cache is marked stale, then
    /// copied cache to double buffer to screen; when a buffer is not valid, the bar is painted
    /// straight onto the screen.
    /// </summary>
    private void PaintSolutionIssues(Graphics graphics, TextView textView) {
      if (_SolutionIssuesDoubleBuffer.IsValid && _SolutionIssuesBuffer.IsValid) {
        if (!_SolutionIssuesBufferIsOk) {
          GdiSolutionPainter.PaintIssues(_SolutionIssuesBuffer.Graphics, textView, _SolutionIssuesBuffer.ClientRectangle);
          _SolutionIssuesBufferIsOk = true;
        }
        _SolutionIssuesBuffer.Render(_SolutionIssuesDoubleBuffer);
        _SolutionIssuesDoubleBuffer.Render(graphics);
      } else
        GdiSolutionPainter.PaintIssues(graphics, textView, _SolutionIssuesRect);
    }
    /// <summary>
    /// The view strip has no cache and is painted in full on every call.
    /// </summary>
    private void PaintViewIssues(Graphics graphics, TextView textView) {
      if (_ViewIssuesDoubleBuffer.IsValid) {
        GdiViewPainter.PaintIssues(_ViewIssuesDoubleBuffer.Graphics, textView, _ViewIssuesDoubleBuffer.ClientRectangle);
        _ViewIssuesDoubleBuffer.Render(graphics);
      } else
        GdiViewPainter.PaintIssues(graphics, textView, _ViewIssuesRect);
    }
    /// <summary>
    /// The gaps are cached and redrawn only when the cache is stale, while the view outline is
    /// drawn on a fresh copy every paint, so the outline can move without redrawing the gaps;
    /// without valid buffers everything is painted directly.
    /// </summary>
    private void PaintDocumentIssues(Graphics graphics, TextView textView) {
      if (_DocumentIssuesBuffer.IsValid && _DocumentIssuesDoubleBuffer.IsValid) {
        if (!_DocumentIssuesBufferIsOk) {
          GdiDocumentPainter.PaintIssuesInGapsWithoutViewOutline(_DocumentIssuesBuffer.Graphics, textView.TextDocument, textView, _DocumentIssuesDoubleBuffer.ClientRectangle);
          _DocumentIssuesBufferIsOk = true;
        }
        _DocumentIssuesBuffer.Render(_DocumentIssuesDoubleBuffer);
        GdiDocumentPainter.PaintViewOutline(_DocumentIssuesDoubleBuffer.Graphics, textView.TextDocument, textView, _DocumentIssuesDoubleBuffer.ClientRectangle);
        _DocumentIssuesDoubleBuffer.Render(graphics);
      } else
        GdiDocumentPainter.PaintIssuesInGaps(graphics, textView.TextDocument, textView, _DocumentIssuesRect);
    }
    private void PaintDocumentSummary(Graphics graphics, TextView textView) {
      bool positionInBottomRight = _SummaryLightPosition == SummaryLightPosition.BottomRight;
      if (_DocumentSummaryDoubleBuffer.IsValid) {
        DocumentSummaryPainter.Paint(_DocumentSummaryDoubleBuffer.Graphics, textView.TextDocument, _DocumentSummaryDoubleBuffer.ClientRectangle, positionInBottomRight);
        _DocumentSummaryDoubleBuffer.Render(graphics);
      } else
        DocumentSummaryPainter.Paint(graphics, textView.TextDocument, _DocumentSummaryLightRect, positionInBottomRight);
    }
    /// <summary>
    /// Fills the corner rectangle with the indicator margin background colour.
    /// </summary>
    private void PaintBottomRightRect(Graphics graphics) {
      using (Brush backgroundBrush = new SolidBrush(DevExpress.CodeRush.Core.CodeRush.VSSettings.IndicatorMargin.BackgroundColor))
        graphics.FillRectangle(backgroundBrush, _BottomRightRect);
    }
    private void PaintSplitterRect(Graphics graphics) {
      if (!_SplitterRect.IsEmpty)
        using (Brush backgroundBrush = new SolidBrush(DevExpress.CodeRush.Core.CodeRush.VSSettings.IndicatorMargin.BackgroundColor))
          graphics.FillRectangle(backgroundBrush, _SplitterRect);
    }
    /// <summary>
    /// Makes a point relative to a rectangle's origin; a rectangle at (0,590) and point (120,595)
    /// give (120,5).
    /// </summary>
    private static Point GetClientCoordinates(Rectangle targetRect, Point worldCoordinates) {
      return new Point(worldCoordinates.X - targetRect.X, worldCoordinates.Y - targetRect.Y);
    }
    private MousePosition GetMousePosition(Message m) {
      if (_MouseIsOutsideWindow)
        return MousePosition.OutsideTextView;
      Point worldPos = GetWorldCoordinates(m);
      return GetMousePosition(worldPos);
    }
    /// <summary>
    /// Unpacks a mouse lParam: low 16 bits are X and high 16 bits are Y, both unsigned, so
    /// 0x00320064 gives (100, 50).
    /// </summary>
    private static Point GetWorldCoordinates(Message m) {
      var result = new Point();
      result.X = m.LParam.ToInt32() & 0x0000FFFF;
      result.Y = (int)((m.LParam.ToInt32() & 0xFFFF0000L) >> 16);
      return result;
    }

    /// <summary>
    /// Hit-tests through an IssueGapPainter built with no graphics, against the document bar
    /// rectangle; a line number above zero means a line was found.
    /// </summary>
    private bool GetLineNumber(Point worldMousePos, out int lineNumber) {
      lineNumber = 0;
      TextView textView = TextView;
      if (textView == null)
        return false;
      IssueGapPainter painter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
      lineNumber = painter.GetLineNumber(worldMousePos);
      return lineNumber > 0;
    }
    /// <summary>
    /// Same hit-test for gaps; -1 means no gap.
    /// </summary>
    private bool GetGapNumber(Point worldMousePos, out int gapNumber) {
      gapNumber = -1;
      TextView textView = TextView;
      if (textView == null)
        return false;
      IssueGapPainter painter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
      gapNumber = painter.GetGapNumber(worldMousePos);
      return gapNumber >= 0;
    }
    /// <summary>
    /// Returns the first issue in priority order whose vertical span in the view holds the cursor:
    /// Y must be strictly below the start point's Y and above the end point's Y plus one line
    /// height. Issues whose start or end cannot be mapped to a point are skipped; null when none
    /// match.
    /// </summary>
    private CodeIssue GetCodeIssue(TextView textView, Point mousePos) {
      Point clientMousePos = GetClientCoordinates(_ViewIssuesRect, mousePos);
      IEnumerable<CodeIssue> issuesAtThisLine = DevExpress.CodeRush.Core.CodeRush.Issues.GetIssuesInViewByPriority(textView);
      CodeIssue selectedIssue = null;
      foreach (CodeIssue issue in issuesAtThisLine) {
        Point issueStartPos;
        Point issueEndPos;
        if (textView.GetPoint(issue.Range.Start, out issueStartPos) &&
          textView.GetPoint(issue.Range.End, out issueEndPos) &&
          clientMousePos.Y > issueStartPos.Y && clientMousePos.Y < issueEndPos.Y + textView.LineHeight) {
          selectedIssue = issue;
          break;
        }
      }
      return selectedIssue;
    }
    private IEnumerable<CodeIssue> GetIssuesInActiveDocument() {
      TextView textView;
      TextDocument textDocument;
      return GetIssuesInActiveDocument(out textView, out textDocument);
    }
    /// <summary>
    /// Returns null, with view or document null too, when there is no active view or it has no
    /// document.
    /// </summary>
    private IEnumerable<CodeIssue> GetIssuesInActiveDocument(out TextView view, out TextDocument document) {
      document = null;
      view = TextView;
      if (view == null)
        return null;
      document = view.TextDocument;
      if (document == null)
        return null;
      return DevExpress.CodeRush.Core.CodeRush.Issues.GetIssuesInDocumentByPriority(document);
    }
    private CodeIssue GetNearestIssue(CodeIssue[] issues, int line) {
      if (issues == null || issues.Length == 0)
        return null;
      CodeIssue nearestIssue = null;
      int minDistance = -1;
      for (int i = 0, count = issues.Length; i < count; i++) {
        CodeIssue issue = issues[i];
        int distance = Math.Abs(line - issue.Range.Start.Line);
        if (nearestIssue == null || distance < minDistance) {
          nearestIssue = issue;
          minDistance = distance;
        }
      }
      return nearestIssue;
    }
    /// <summary>
    /// Point.Empty, the point (0,0), returns null.
    /// </summary>
    private DevExpress.CodeRush.Core.CodeIssue[] GetDocumentIssuesAtPoint(Point point) {
      if (point.IsEmpty)
        return null;
      TextView textView;
      TextDocument textDocument;
      IEnumerable<CodeIssue> issuesInDocument = GetIssuesInActiveDocument(out textView, out textDocument);
      if (issuesInDocument == null)
        return null;
      IssueGapPainter painter = new IssueGapPainter(null, textView, _DocumentIssuesRect);
      return painter.GetIssuesInPoint(issuesInDocument, point);
    }
    /// <summary>
    /// One hit is returned as is; with several, the one nearest the line under the cursor wins, or
    /// the first when no line can be found.
    /// </summary>
    private DevExpress.CodeRush.Core.CodeIssue GetDocumentNearestIssueAtPoint(Point p) {
      CodeIssue[] issuesAtPoint = GetDocumentIssuesAtPoint(p);
      if (issuesAtPoint == null || issuesAtPoint.Length == 0)
        return null;
      if (issuesAtPoint.Length == 1)
        return issuesAtPoint[0];
      int lineNumber;
      if (!GetLineNumber(p, out lineNumber))
        return issuesAtPoint[0];
      return GetNearestIssue(issuesAtPoint, lineNumber);
    }
    private Rectangle GetRectangle(MousePosition pos) {
      switch (pos) {
        case MousePosition.InViewIssuesRect:
          return _ViewIssuesRect;
        case MousePosition.InSolutionIssuesRect:
          return _SolutionIssuesRect;
        case MousePosition.InDocumentIssuesRect:
          return _DocumentIssuesRect;
        case MousePosition.InDocumentSummaryRect:
          return _DocumentSummaryLightRect;
        default:
          return Rectangle.Empty;
      }
    }
    /// <summary>
    /// Zero-size rectangles are skipped; the area is invalidated without erasing.
    /// </summary>
    private void InvalidateRect(Rectangle rect) {
      if (rect.Width > 0 && rect.Height > 0)
        NativeMethods.InvalidateRect(Handle, rect, false);
    }
    private void StartEnterAnimation(AnimationTarget animationTarget) {
      MouseEnterAnimation.Enabled = true;
    }
    private void StartLeaveAnimation(AnimationTarget animationTarget) {
    }
    /// <summary>
    /// Closes and forgets the current hint, so at most one _CodeIssueHint is open.
    /// </summary>
    private void CloseCodeIssueHint() {
      if (_CodeIssueHint != null) {
        _CodeIssueHint.Close();
        _CodeIssueHint = null;
      }
    }
    internal void InvalidateViewIssues() {
      InvalidateRect(_ViewIssuesRect);
    }
    internal void InvalidateDocumentIssues() {
      InvalidateRect(_DocumentIssuesRect);
    }
    internal void InvalidateSolutionIssues() {
      InvalidateRect(_SolutionIssuesRect);
    }
    /// <summary>
    /// Only marks the cache stale; the redraw happens on the next paint of that bar.
    /// </summary>
    internal void InvalidateDocumentIssuesBuffer() {
      _DocumentIssuesBufferIsOk = false;
    }
    internal void InvalidateSolutionIssuesBuffer() {
      _SolutionIssuesBufferIsOk = false;
    }
    private void CloseZoomWindow(bool closeIfActive) {
      FileZoomWindow.HideWindow(closeIfActive);
    }
    /// <summary>
    /// Closes both document bar zoom windows with the same close mode.
    /// </summary>
    private void CloseIssuesZoomWindow(CloseHintMode closeMode) {
      DocumentBarZoomWindow.HideWindow(closeMode);
      CodeIssuesZoomWindow.HideWindow(closeMode);
    }
    public void ResizeChildWindows() {
      SizeChildWindows();
    }
    /// <summary>
    /// Uses the current cursor position converted to pane client coordinates.
    /// </summary>
    public MousePosition GetMousePosition() {
      Point desktopPos = Cursor.Position;
      Point clientPos = NativeMethods.ScreenToClient(_VSEditPane, desktopPos);
      return GetMousePosition(clientPos);
    }
    /// <summary>
    /// Tests in this order and the first match wins; any other point, even one outside every bar,
    /// reports InTextView.
    /// </summary>
    public MousePosition GetMousePosition(Point p) {
      if (_DocumentIssuesRect.Contains(p))
        return MousePosition.InDocumentIssuesRect;
      if (_ViewIssuesRect.Contains(p))
        return MousePosition.InViewIssuesRect;
      if (_SolutionIssuesRect.Contains(p))
        return MousePosition.InSolutionIssuesRect;
      if (_DocumentSummaryLightRect.Contains(p))
        return MousePosition.InDocumentSummaryRect;
      return MousePosition.InTextView;
    }
    /// <summary>
    /// Jumps to the start of the issue's range; a null issue does nothing.
    /// </summary>
    public void JumpTo(CodeIssue issue) {
      if (issue == null)
        return;
      SourcePoint position = issue.Range.Start;
      JumpTo(position);
    }
    /// <summary>
    /// Screen point for a hint: X at the right of the vertical scroll bar (or the text pane when
    /// there is no bar), Y from the given pane-client point converted to the screen.
    /// </summary>
    private Point GetIssueHintPoint(Point mousePos) {
      if (_TextEditPane.IsEmpty)
        return Point.Empty;
      POINT bottomRight = _TextEditPane.WindowRect.BottomRight;
      if (_VerticalScrollbar != HWND.Empty)
        bottomRight = _VerticalScrollbar.WindowRect.BottomRight;
      Point p = NativeMethods.ClientToScreen(_VSEditPane, mousePos);
      return new Point(bottomRight.X, p.Y);
    }
    /// <summary>
    /// Does nothing when the set equals what the zoom window already shows; otherwise the old
    /// window is force-closed and a new one is queued, fading in only if the cursor was not already
    /// in the bar.
    /// </summary>
    private void InitInssuesZoomWindow(CodeIssue[] issues, Point mousePos) {
      if (!IssuesSetWasChanged(issues, DocumentBarZoomWindow.Issues))
        return;
      CloseIssuesZoomWindow(CloseHintMode.ForceClosing);
      if (issues == null || issues.Length == 0 || _TextEditPane == HWND.Empty)
        return;
      TextView textView = TextView;
      CodeIssue firstIssue = issues[0];
      if (textView == null || firstIssue == null)
        return;
      Point hintPoint = GetIssueHintPoint(mousePos);
      ShowDocumentBarZoomWindow(hintPoint, issues, !_CursorInsideDocumentBar);
      _CursorInsideDocumentBar = true;
    }
    /// <summary>
    /// Closes the file zoom window when the IDE is not active, leaves an open one alone, and
    /// otherwise queues a new one.
    /// </summary>
    private void InitZoomWindow(SourceFile activeFile) {
      if (!DevExpress.CodeRush.Core.CodeRush.IDE.IsActive) {
        CloseZoomWindow(true);
        return;
      }
      if (FileZoomWindow.IsActive)
        return;
      ShowSolutionFileZoomWindow(activeFile);
    }
    /// <summary>
    /// Replaces any open hint with one chosen by the region last under the cursor; nothing is shown
    /// for a null target or when the IDE is not active.
    /// </summary>
    private void InitCodeIssueHint(object target) {
      CloseCodeIssueHint();
      if (target == null)
        return;
      if (!DevExpress.CodeRush.Core.CodeRush.IDE.IsActive)
        return;
      TextView textView = TextView;
      switch (_LastMousePosition) {
        case MousePosition.InViewIssuesRect:
          _CodeIssueHint = new ViewIssueHint(textView, target as BaseCodeIssue);
          break;
        case MousePosition.InDocumentIssuesRect:
          Point point = GetIssueHintPoint(Point.Empty);
          _CodeIssueHint = new DocumentIssueHint(point, target as BaseCodeIssue);
          break;
        case MousePosition.InDocumentSummaryRect:
          SummaryHint.UpdateIssueMessage(target as TextDocument);
          _CodeIssueHint = new SummaryHint();
          break;
        case MousePosition.InSolutionIssuesRect:
          if (target is SourceFile) {
            // Source files use the static FileHint instead of _CodeIssueHint. With the file zoom
            // window open, the hint is placed at the cursor's X and the zoom window's Y, otherwise
            // at Point.Empty; the project bar is then repainted at once rather than invalidated.
            Point topRightPoint = FileZoomWindow.IsActive ? new Point(Cursor.Position.X, FileZoomWindow.Position.Y) : Point.Empty;
            FileHint.ShowHint(target as SourceFile, topRightPoint);
            using (Graphics graphics = Graphics.FromHwnd(Handle))
              PaintSolutionIssues(graphics, textView);
          } else if (target is ProjectElement)
            _CodeIssueHint = new ProjectHint(target as ProjectElement);
          break;
      }
      if (_CodeIssueHint != null)
        _CodeIssueHint.ShowHint(textView);
    }
    /// <summary>
    /// Stops any pending start, records the cursor and the window arguments, and restarts the
    /// timer; the window itself is opened later by DocumentBarStartupTimer_Tick.
    /// </summary>
    private void ShowDocumentBarZoomWindow(Point hintPoint, CodeIssue[] issues, bool doFadeIn) {
      if (DocumentBarStartupTimer.Enabled) {
        DocumentBarStartupTimer.Stop();
        DocumentBarStartupTimer.Enabled = false;
      }
      _MousePosition = Cursor.Position;
      _DocumentBarZoomWindowSettings = new DocumentBarZoomWindowSettings(TextView, DocumentIssuesRect, ScrollBarWidth, hintPoint, issues, doFadeIn);
      DocumentBarStartupTimer.Enabled = true;
    }
    /// <summary>
    /// Same pattern for the project bar: the file is stored and shown later by
    /// SolutionBarStartupTimer_Tick.
    /// </summary>
    private void ShowSolutionFileZoomWindow(SourceFile activeFile) {
      if (SolutionBarStartupTimer.Enabled) {
        SolutionBarStartupTimer.Stop();
        SolutionBarStartupTimer.Enabled = false;
      }
      _MousePosition = Cursor.Position;
      _ActiveSolutionElementFile = activeFile;
      SolutionBarStartupTimer.Enabled = true;
    }
    /// <summary>
    /// The handler gets the old and new gap numbers before the new one is stored.
    /// </summary>
    private void HandleDocumentGapNumberChange(int gapNumber, Point mousePos) {
      OnDocumentGapNumberChanged(_LastDocumentGapNumber, gapNumber, mousePos);
      _LastDocumentGapNumber = gapNumber;
    }
    /// <summary>
    /// Returns true to swallow the message. The document bar swallows it only when an issue lies
    /// under the cursor; the view strip, project bar and summary light always do. The view and
    /// project bars get rect-relative points, while the summary light gets only the message.
    /// </summary>
    private bool HandledMouseEvent(ref Message m) {
      try {
        Point worldPos = GetWorldCoordinates(m);
        if (_DocumentIssuesRect.Contains(worldPos)) {
          CodeIssue codeIssue = GetDocumentNearestIssueAtPoint(worldPos);
          if (codeIssue != null) {
            if (m.Msg == NativeMethods.WM_LBUTTONDOWN)
              OnDocumentIssuesClick(codeIssue);
            else if (m.Msg == NativeMethods.WM_RBUTTONDOWN)
              OnDocumentIssuesRightClick(codeIssue);
            else
              OnDocumentIssuesHover(codeIssue);
            return true;
          }
        } else if (_ViewIssuesRect.Contains(worldPos)) {
          Point viewIssueClientPoint = GetClientCoordinates(_ViewIssuesRect, worldPos);
          OnViewIssuesMouseAction(m.Msg, viewIssueClientPoint);
          return true;
        } else if (_SolutionIssuesRect.Contains(worldPos)) {
          Point solutionIssueClientPoint = GetClientCoordinates(_SolutionIssuesRect, worldPos);
          OnSolutionIssuesMouseAction(m.Msg, solutionIssueClientPoint);
          return true;
        } else if (_DocumentSummaryLightRect.Contains(worldPos)) {
          OnDocumentSummaryMouseAction(m.Msg);
          return true;
        }
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
      return false;
    }
    /// <summary>
    /// The first move after entering re-arms mouse tracking; after that, a change of region sends a
    /// leave for the old region and an enter for the new one, and a move inside one region goes to
    /// that region's move handler.
    /// </summary>
    private void HandleMouseMove(ref Message m) {
      try {
        if (_MouseIsOutsideWindow) {
          _MouseIsOutsideWindow = false;
          _TrackMouseEventRequestArgs.Window = Handle;
          NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
        }
        MousePosition newPos = GetMousePosition(m);
        if (newPos != _LastMousePosition) {
          MouseLeave(_LastMousePosition);
          _LastMousePosition = newPos;
          MouseEnter(newPos);
        } else {
          Point worldPos = GetWorldCoordinates(m);
          MouseMove(worldPos, newPos);
        }
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
    }
    private void MouseEnter(MousePosition newMousePosition) {
      if (newMousePosition == MousePosition.InViewIssuesRect)
        OnViewIssuesMouseEnter();
      if (newMousePosition == MousePosition.InDocumentIssuesRect)
        OnDocumentIssuesMouseEnter();
      if (newMousePosition == MousePosition.InSolutionIssuesRect)
        OnSolutionIssuesMouseEnter();
      if (newMousePosition == MousePosition.InDocumentSummaryRect)
        OnDocumentSummaryMouseEnter();
    }
    /// <summary>
    /// Catches its own exceptions because WndProc also calls it directly on WM_MOUSELEAVE, outside
    /// HandleMouseMove's try block.
    /// </summary>
    private void MouseLeave(MousePosition lastMousePosition) {
      try {
        if (lastMousePosition == MousePosition.InViewIssuesRect)
          OnViewIssuesMouseLeave();
        if (lastMousePosition == MousePosition.InDocumentIssuesRect)
          OnDocumentIssuesMouseLeave();
        if (lastMousePosition == MousePosition.InSolutionIssuesRect)
          OnSolutionIssuesMouseLeave();
        if (lastMousePosition == MousePosition.InDocumentSummaryRect)
          OnDocumentSummaryMouseLeave();
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
    }
    private void MouseMove(Point worldPos, MousePosition pos) {
      if (pos == MousePosition.InViewIssuesRect)
        OnViewIssuesMouseMove(worldPos);
      if (pos == MousePosition.InDocumentIssuesRect)
        OnDocumentIssuesMouseMove(worldPos);
      if (pos == MousePosition.InSolutionIssuesRect)
        OnSolutionIssuesMouseMove(worldPos);
      if (pos == MousePosition.InDocumentSummaryRect)
        OnDocumentSummaryMouseMove(worldPos);
    }
    /// <summary>
    /// Any message other than a left or right button press counts as hover.
    /// </summary>
    private void OnDocumentSummaryMouseAction(int msg) {
      if (msg == NativeMethods.WM_LBUTTONDOWN)
        OnDocumentSummaryClick();
      else if (msg == NativeMethods.WM_RBUTTONDOWN)
        OnDocumentSummaryRightClick();
      else
        OnDocumentSummaryHover();
    }
    /// <summary>
    /// Dispatches by element type; elements that are neither projects nor source files are ignored.
    /// </summary>
    private void OnSolutionElementActivate(LanguageElement element) {
      if (element is ProjectElement) {
        ProjectElement projectElement = (ProjectElement)element;
        OnProjectActivate(projectElement);
      } else if (element is SourceFile) {
        SourceFile sourceFile = (SourceFile)element;
        OnSourceFileActivate(sourceFile);
      }
    }
    private void OnSolutionElementHover(LanguageElement element) {
      if (element is ProjectElement) {
        ProjectElement projectElement = (ProjectElement)element;
        OnProjectHover(projectElement);
      } else if (element is SourceFile) {
        SourceFile sourceFile = (SourceFile)element;
        OnSourceFileHover(sourceFile);
      }
    }
    private void OnSolutionElementRightClick(LanguageElement element) {
      if (element is ProjectElement) {
        ProjectElement projectElement = (ProjectElement)element;
        OnProjectRightClick(projectElement);
      } else if (element is SourceFile) {
        SourceFile sourceFile = (SourceFile)element;
        OnSourceFileRightClick(sourceFile);
      }
    }
    /// <summary>
    /// The point is already relative to the project bar; nothing happens when no element lies under
    /// it.
    /// </summary>
    private void OnSolutionIssuesMouseAction(int msg, Point mousePos) {
      LanguageElement element = SolutionPainter.GetElement(mousePos.X, mousePos.Y);
      if (element == null)
        return;
      if (msg == NativeMethods.WM_LBUTTONDOWN)
        OnSolutionElementActivate(element);
      else if (msg == NativeMethods.WM_RBUTTONDOWN)
        OnSolutionElementRightClick(element);
      else
        OnSolutionElementHover(element);
    }
    private void OnViewIssuesMouseAction(int msg, Point mousePos) {
      TextView textView = TextView;
      var issue = GetCodeIssue(textView, mousePos);
      if (issue == null)
        return;
      // Only hover, left and right button messages reach here, so the last branch handles the
      // right button.
      if (msg == NativeMethods.WM_MOUSEHOVER)
        OnIssueHover(issue);
      else if (msg == NativeMethods.WM_LBUTTONDOWN)
        OnIssueClick(issue);
      else
        OnIssueRightClick(issue);
    }
    /// <summary>
    /// Takes pane coordinates; GetCodeIssue converts them itself, and the hint changes only when
    /// the issue under the cursor differs.
    /// </summary>
    private void OnViewIssuesMouseMove(Point mousePos) {
      var textView = TextView;
      var issue = GetCodeIssue(textView, mousePos);

      if (_LastViewIssue != issue)
        HandleViewIssueChange(issue);
    }
    private void HandleViewIssueChange(BaseCodeIssue issue) {
      OnIssueChanged(_LastViewIssue, issue);
      _LastViewIssue = issue;
    }
    /// <summary>
    /// Only a change of gap number triggers the handler; a point over no gap is ignored.
    /// </summary>
    private void OnDocumentIssuesMouseMove(Point mousePos) {
      int gapNumber;
      if (!GetGapNumber(mousePos, out gapNumber))
        return;
      if (_LastDocumentGapNumber != gapNumber)
        HandleDocumentGapNumberChange(gapNumber, mousePos);
    }
    /// <summary>
    /// Converts the pane point itself, since MouseMove passes pane coordinates; a point over no
    /// element leaves the last element unchanged.
    /// </summary>
    private void OnSolutionIssuesMouseMove(Point mousePos) {
      Point clientMousePos = GetClientCoordinates(_SolutionIssuesRect, mousePos);
      var element = SolutionPainter.GetElement(clientMousePos.X, clientMousePos.Y);
      if (element == null)
        return;
      if (_LastSolutionElement != element)
        HandleSolutionElementChange(element);
    }
    private void HandleSolutionElementChange(LanguageElement element) {
      OnSolutionElementChanged(_LastSolutionElement, element);
      _LastSolutionElement = element;
    }
    private void OnDocumentSummaryMouseMove(Point mousePos) {

    }
    private void OnDocumentIssuesHover(CodeIssue issue) {
    }
    private void OnDocumentIssuesMouseEnter() {
    }
    /// <summary>
    /// Resets gap tracking to -1 so that re-entering at any gap counts as a change.
    /// </summary>
    private void OnDocumentIssuesMouseLeave() {
      // Clearing the flag makes the next zoom window fade in; zoom windows close on their timer
      // rather than at once.
      _CursorInsideDocumentBar = false;
      CloseCodeIssueHint();
      CloseIssuesZoomWindow(CloseHintMode.UseTimer);
      FileHint.HideHint();
      HandleDocumentGapNumberChange(-1, Point.Empty);
    }
    private void OnDocumentIssuesClick(CodeIssue issue) {
      JumpTo(issue);
      DocumentBarZoomWindow.ShouldRestoreViewPosition = false;
    }
    private void OnDocumentIssuesRightClick(CodeIssue issue) {
    }
    /// <summary>
    /// Point.Empty marks a leave and only forgets the last set. When the point holds no issues, the
    /// zoom windows and hint close; otherwise the zoom window is set up again only when the set
    /// differs from the last one.
    /// </summary>
    private void OnDocumentGapNumberChanged(int oldGapNumber, int newGapNumber, Point mousePos) {
      if (mousePos.IsEmpty) {
        _LastIssuesAtLine = null;
        return;
      }
      var issuesAtLine = GetDocumentIssuesAtPoint(mousePos);

      if (issuesAtLine == null || issuesAtLine.Count() == 0) {
        _LastIssuesAtLine = null;
        CloseIssuesZoomWindow(CloseHintMode.UseTimer);
        CloseCodeIssueHint();
        return;
      }
      if (IssuesSetWasChanged(issuesAtLine, _LastIssuesAtLine)) {
        _LastIssuesAtLine = issuesAtLine;
        InitInssuesZoomWindow(issuesAtLine, mousePos);
      }
    }
    private void OnDocumentSummaryClick() {

    }
    private void OnDocumentSummaryHover() { }
    /// <summary>
    /// Shows the summary hint for the active document on entering the light.
    /// </summary>
    private void OnDocumentSummaryMouseEnter() {
      TextView textView = TextView;
      if (textView != null)
        InitCodeIssueHint(textView.TextDocument);
    }
    private void OnDocumentSummaryMouseLeave() {
      CloseCodeIssueHint();
    }
    private void OnDocumentSummaryRightClick() {
    }
    private void OnIssueClick(BaseCodeIssue issue) {
    }
    private void OnIssueHover(BaseCodeIssue issue) {
    }
    private void OnIssueRightClick(BaseCodeIssue issue) {
    }
    /// <summary>
    /// The hint follows the issue under the cursor; a null issue just closes it.
    /// </summary>
    private void OnIssueChanged(BaseCodeIssue oldIssue, BaseCodeIssue newIssue) {
      InitCodeIssueHint(newIssue);
    }
    private void OnProjectActivate(ProjectElement projectElement) {
    }
    private void OnProjectHover(ProjectElement projectElement) {
    }
    private void OnProjectRightClick(ProjectElement projectElement) {
    }
    private void OnSolutionIssuesMouseEnter() {
      StartEnterAnimation(AnimationTarget.SolutionIssues);
    }
    /// <summary>
    /// Stops any pending file zoom window, clears the highlighted file name and closes the hints;
    /// FileHint stays up while the file zoom window is active. Recording null as the last element
    /// makes the next hover count as a change.
    /// </summary>
    private void OnSolutionIssuesMouseLeave() {
      SolutionBarStartupTimer.Enabled = false;
      SolutionPainter.FileNameUnderMouse = null;
      CloseZoomWindow(false);
      CloseCodeIssueHint();
      if (!FileZoomWindow.IsActive)
        FileHint.HideHint();
      StartLeaveAnimation(AnimationTarget.SolutionIssues);
      HandleSolutionElementChange(null);
    }
    /// <summary>
    /// For a source file: highlight it, repaint the bar, queue the file zoom window, and show a
    /// hint only when no zoom window is active. For a project: close the file zoom window and show
    /// a project hint.
    /// </summary>
    private void OnSolutionElementChanged(LanguageElement oldElement, LanguageElement newElement) {
      if (newElement is SourceFile) {
        InitSolutionPainter(newElement as SourceFile);
        RepaintSolutionIssuesRect();
        InitZoomWindow((SourceFile)newElement);
        if (!FileZoomWindow.IsActive)
          InitCodeIssueHint((SourceFile)newElement);
      } else if (newElement is ProjectElement) {
        CloseZoomWindow(false);
        InitCodeIssueHint((ProjectElement)newElement);
      }
    }
    /// <summary>
    /// Closes the file zoom window, even an active one, before opening the file by name.
    /// </summary>
    private void OnSourceFileActivate(SourceFile sourceFile) {
      CloseZoomWindow(true);
      DevExpress.CodeRush.Core.CodeRush.File.Activate(sourceFile.Name);
    }
    private void OnSourceFileHover(SourceFile sourceFile) { }
    private void OnSourceFileRightClick(SourceFile sourceFile) { }
    private void OnViewIssuesMouseEnter() {
      StartEnterAnimation(AnimationTarget.ViewIssues);
    }
    /// <summary>
    /// Clears the last issue so that entering again shows a hint for the same issue.
    /// </summary>
    private void OnViewIssuesMouseLeave() {
      StartLeaveAnimation(AnimationTarget.ViewIssues);
      HandleViewIssueChange(null);
      CloseCodeIssueHint();
    }
    /// <summary>
    /// Messages that return early skip the default call at the end; defaultWndProcCalled makes sure
    /// the base runs only once when a branch already called it and then falls through.
    /// </summary>
    protected override void WndProc(ref Message m) {
      bool defaultWndProcCalled = false;
      // Default handling runs first so the pane has placed its children, then they are found again
      // and moved.
      if (m.Msg == WM_LayoutRequest) {
        _NeedToCollectChildWindows = true;
        base.WndProc(ref m);
        defaultWndProcCalled = true;
        if (SizeChildWindows())
          return;
      } else if (m.Msg == NativeMethods.WM_VSCROLL || m.Msg == NativeMethods.WM_HSCROLL) {
      } else if (m.Msg == NativeMethods.WM_SIZE) {
        // A size change makes both cached bitmaps stale before the new layout is computed.
        InvalidateDocumentIssuesBuffer();
        InvalidateSolutionIssuesBuffer();
        base.WndProc(ref m);
        defaultWndProcCalled = true;
        if (SizeChildWindows())
          return;
      } else if (m.Msg == NativeMethods.WM_PAINT) {
        // The pane paints itself first and the bars are drawn over the result.
        base.WndProc(ref m);
        PaintWindows();
        return;
      } else if (m.Msg == NativeMethods.WM_MOUSEMOVE) {
        HandleMouseMove(ref m);
      } else if (m.Msg == NativeMethods.WM_MOUSEHOVER || m.Msg == NativeMethods.WM_LBUTTONDOWN || m.Msg == NativeMethods.WM_RBUTTONDOWN) {
        // Handled button and hover messages are not passed on to the pane.
        if (HandledMouseEvent(ref m))
          return;
      } else if (m.Msg == NativeMethods.WM_MOUSELEAVE) {
        // Leaving the window ends the region and makes the next move re-arm tracking.
        _MouseIsOutsideWindow = true;
        MouseLeave(_LastMousePosition);
        _LastMousePosition = MousePosition.OutsideTextView;
      } else if (m.Msg == NativeMethods.WM_NCDESTROY) {
        base.WndProc(ref m);
        defaultWndProcCalled = true;
        // The handle is released after default destruction handling, and clearing _VSEditPane
        // stops later layout calls.
        ReleaseHandle();
        _VSEditPane = HWND.Empty;
      } else if (m.Msg == NativeMethods.WM_SETCURSOR) {
        // Shows a hand cursor over the view strip, document bar and summary light; this message
        // never reaches default handling.
        if (_LastMousePosition == MousePosition.InViewIssuesRect || _LastMousePosition == MousePosition.InDocumentIssuesRect || _LastMousePosition == MousePosition.InDocumentSummaryRect) {
          NativeMethods.SetCursor(Cursors.Hand.Handle);
        }
        return;
      }
      if (!defaultWndProcCalled)
        base.WndProc(ref m);
    }
    /// <summary>
    /// Marks the cache stale and repaints the project bar right away on a new Graphics, without
    /// waiting for WM_PAINT.
    /// </summary>
    public void RepaintSolutionIssuesRect() {
      InvalidateSolutionIssuesBuffer();
      using (Graphics graphics = Graphics.FromHwnd(Handle)) {
        if (graphics != null) {
          TextView textView = TextView;
          if (textView != null) {
            PaintSolutionIssues(graphics, textView);
          }
        }
      }
    }
    /// <summary>
    /// Timers are created on first use with their Tick handlers attached.
    /// </summary>
    public System.Windows.Forms.Timer MouseEnterAnimation {
      get {
        if (_MouseEnterAnimation == null) {
          _MouseEnterAnimation = new System.Windows.Forms.Timer();
          _MouseEnterAnimation.Interval = 50;
          _MouseEnterAnimation.Tick += new EventHandler(MouseEnterAnimation_Tick);
        }
        return _MouseEnterAnimation;
      }
    }
    public System.Windows.Forms.Timer MouseLeaveAnimation {
      get {
        if (_MouseLeaveAnimation == null) {
          _MouseLeaveAnimation = new System.Windows.Forms.Timer();
          _MouseLeaveAnimation.Interval = 50;
          _MouseLeaveAnimation.Tick += new EventHandler(MouseLeaveAnimation_Tick);
        }
        return _MouseLeaveAnimation;
      }
    }
    /// <summary>
    /// Ticks every 160 ms; each tick checks whether the cursor has rested on the document bar.
    /// </summary>
    public System.Windows.Forms.Timer DocumentBarStartupTimer {
      get {
        if (_DocumentBarStartupTimer == null) {
          _DocumentBarStartupTimer = new System.Windows.Forms.Timer();
          _DocumentBarStartupTimer.Enabled = false;
          _DocumentBarStartupTimer.Interval = 160;
          _DocumentBarStartupTimer.Tick += new EventHandler(DocumentBarStartupTimer_Tick);
        }
        return _DocumentBarStartupTimer;
      }
    }
    /// <summary>
    /// Ticks every 250 ms for the project bar's file zoom window.
    /// </summary>
    public System.Windows.Forms.Timer SolutionBarStartupTimer {
      get {
        if (_SolutionBarStartupTimer == null) {
          _SolutionBarStartupTimer = new System.Windows.Forms.Timer();
          _SolutionBarStartupTimer.Enabled = false;
          _SolutionBarStartupTimer.Interval = 250;
          _SolutionBarStartupTimer.Tick += new EventHandler(SolutionBarStartupTimer_Tick);
        }
        return _SolutionBarStartupTimer;
      }
    }
    /// <summary>
    /// The vertical bar's width capped at the system scroll bar width, so a 20 pixel bar with a
    /// system width of 17 reports 17; 0 when there is no vertical bar.
    /// </summary>
    public int ScrollBarWidth {
      get {
        if (_VerticalScrollbar == HWND.Empty)
          return 0;
        int scrollbarWidth = _VerticalScrollbar.WindowRect.Width;
        if (scrollbarWidth > SystemInformation.VerticalScrollBarWidth)
          return SystemInformation.VerticalScrollBarWidth;
        return scrollbarWidth;
      }
    }
    /// <summary>
    /// The bar rectangles converted to screen coordinates through the view; empty when there is no
    /// view.
    /// </summary>
    public Rectangle DocumentIssuesRect {
      get {
        TextView textView = TextView;
        if (textView == null)
          return Rectangle.Empty;
        return textView.ToScreenRect(_DocumentIssuesRect);
      }
    }
    public Rectangle SolutionIssuesRect {
      get {
        TextView textView = TextView;
        if (textView == null)
          return Rectangle.Empty;
        return textView.ToScreenRect(_SolutionIssuesRect);
      }
    }
    /// <summary>
    /// Looks the view up by the text pane handle; null after Remove.
    /// </summary>
    public TextView TextView {
      get { return _Removed ? null : CodeRush.TextViews.FromHandle(_TextEditPane); }
    }
    private void MouseLeaveAnimation_Tick(object sender, EventArgs e) {
    }
    private void MouseEnterAnimation_Tick(object sender, EventArgs e) {
    }
    /// <summary>
    /// Each tick copies the pending arguments and counts a try. When the cursor is where it was on
    /// the last sample and inside the bar, the window is shown and the state cleared; otherwise the
    /// new position is stored for the next tick. After more than 10 tries, about 11 x 160 ms, the
    /// attempt is dropped.
    /// </summary>
    private void DocumentBarStartupTimer_Tick(object sender, EventArgs e) {
      if (_Removed)
        return;

      try {
        DocumentBarZoomWindowSettings settings = null;
        if (_DocumentBarZoomWindowSettings == null) {
          if (_DocumentBarStartupTimer != null)
            _DocumentBarStartupTimer.Enabled = false;
          return;
        }
        // The view, bar rectangle and scroll bar width passed to ShowWindow are read again live;
        // only the location, issues and fade flag come from the stored arguments.
        settings = new DocumentBarZoomWindowSettings(_DocumentBarZoomWindowSettings.View, _DocumentBarZoomWindowSettings.DocumentBarRect, _DocumentBarZoomWindowSettings.ScrollBarWidth, _DocumentBarZoomWindowSettings.Location, _DocumentBarZoomWindowSettings.Issues, _DocumentBarZoomWindowSettings.DoFadeIn);


        TextView textView = TextView;
        if (textView == null)
          return;

        Rectangle isuuesRect = textView.ToScreenRect(_DocumentIssuesRect);

        _DocumentBarStartupTimerHoverTries++;

        if (_MousePosition == Cursor.Position && isuuesRect.Contains(_MousePosition)) {
          if (_DocumentBarStartupTimer != null)
            _DocumentBarStartupTimer.Enabled = false;
          DocumentBarZoomWindow.ShowWindow(TextView, DocumentIssuesRect, ScrollBarWidth, settings.Location, settings.Issues, settings.DoFadeIn);
          _DocumentBarZoomWindowSettings = null;
          _DocumentBarStartupTimerHoverTries = 0;
        } else {
          _MousePosition = Cursor.Position;
        }
        if (_DocumentBarStartupTimerHoverTries > 10) {
          if (_DocumentBarStartupTimer != null)
            _DocumentBarStartupTimer.Enabled = false;
          _DocumentBarZoomWindowSettings = null;
          _DocumentBarStartupTimerHoverTries = 0;
        }
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
    }
    /// <summary>
    /// Same resting-cursor check for the project bar: the file zoom window opens when two samples
    /// match inside the bar, and trying stops after more than 10 ticks, about 11 x 250 ms.
    /// </summary>
    private void SolutionBarStartupTimer_Tick(object sender, EventArgs e) {
      if (_Removed)
        return;
      try {
        _SolutionBarStartupTimerHoverTries++;
        Rectangle soltuionIssuesRect = TextView.ToScreenRect(_SolutionIssuesRect);
        if (_MousePosition == Cursor.Position && soltuionIssuesRect.Contains(_MousePosition)) {
          if (SolutionBarStartupTimer != null)
            _SolutionBarStartupTimer.Enabled = false;
          FileZoomWindow.ShowWindow(this, _ActiveSolutionElementFile);
          _ActiveSolutionElementFile = null;
          _SolutionBarStartupTimerHoverTries = 0;
        } else {
          _MousePosition = Cursor.Position;
        }
        if (_SolutionBarStartupTimerHoverTries > 10) {
          if (SolutionBarStartupTimer != null)
            _SolutionBarStartupTimer.Enabled = false;
          _SolutionBarStartupTimerHoverTries = 0;
        }
      } catch (Exception ex) {
        LogBase<Log>.SendException(ex);
      }
    }
    /// <summary>
    /// Sets the file name and, when it has one, the project name that the solution painter draws as
    /// under the mouse.
    /// </summary>
    public void InitSolutionPainter(SourceFile newElement) {
      if (newElement == null)
        return;
      SolutionPainter.FileNameUnderMouse = newElement.Name;
      if (newElement.Project != null)
        SolutionPainter.ProjectNameUnderMouse = newElement.Project.Name;
    }
    /// <summary>
    /// Subclasses the pane so WndProc receives its messages.
    /// </summary>
    public void Add() {
      AssignHandle(_VSEditPane);
    }
    /// <summary>
    /// _Removed is set first so that ticks already queued return early; the timers are stopped and
    /// disposed, the subclass is released, and then the children are laid out again without the
    /// bars.
    /// </summary>
    public void Remove() {
      _Removed = true;
      if (_DocumentBarStartupTimer != null) {
        _DocumentBarStartupTimer.Stop();
        _DocumentBarStartupTimer.Tick -= DocumentBarStartupTimer_Tick;
        _DocumentBarStartupTimer.Dispose();
        _DocumentBarStartupTimer = null;
      }
      if (_SolutionBarStartupTimer != null) {
        _SolutionBarStartupTimer.Stop();
        _SolutionBarStartupTimer.Tick -= SolutionBarStartupTimer_Tick;
        _SolutionBarStartupTimer.Dispose();
        _SolutionBarStartupTimer = null;
      }
      ReleaseHandle();
      ResetChildWindows();
    }
    /// <summary>
    /// Changing this does not move anything by itself; the new value takes effect at the next
    /// SizeChildWindows and paint.
    /// </summary>
    internal bool ShowProjectBar {
      get { return _ShowProjectBar; }
      set { _ShowProjectBar = value; }
    }
  }
}
