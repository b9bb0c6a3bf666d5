/*
 * Lets the user pick an insertion target inside a code view and reports the choice to subscribers.
 * Start turns a language element into a TargetPickerLocation and then either shows a marker
 * adornment with message, code-preview and shortcut hints, or, in silent mode, accepts the
 * location at once with no UI. Each move override removes the adornment, moves the location, then
 * re-adds the adornment and moves the hints beside it. Accept stores an insertion point in the
 * document, stops, and raises TargetSelected with the location and the caller's state. Cancel
 * restores the view that was active at start and raises Canceled. _Location, _State, the hint
 * windows and the active view are shared by these paths and cleared in OnStop, and the marker
 * colors live in one static appearance shared by every picker.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Adornments;
using EnvDTE;
using EditPoint = EnvDTE.EditPoint;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace DevExpress.CodeRush.PlugInCore {
  [ToolboxItem(true)]
  public partial class TargetPicker : PickerBase {

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Creates the shared appearance before any instance exists, so the static color properties and
    /// the static Paint overloads always have an object to read.
    /// </summary>
    static TargetPicker() {
      TargetPicker._Appearance = new TargetPickerAppearance();
    }

    public TargetPicker()
      : base() {
      InitializeComponent();
    }

    /// <summary>
    /// Adding itself to the container ties the picker's disposal to that container's lifetime.
    /// </summary>
    public TargetPicker(System.ComponentModel.IContainer container) {
      ///
      /// Required for Windows.Forms Class Composition Designer support
      ///
      container.Add(this);
      InitializeComponent();
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();

      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    /// <summary>
    /// Starts one column past the line's last character and steps left until that column is
    /// visible, stopping early at MinimumLength or at 5. Example: line length 40, MinimumLength 10,
    /// view shows up to column 30: tries 41, 40 and so on, and returns 30. If nothing is visible it
    /// returns 10. A line of length 6 starts at 7, which is already at or below 10, so it returns
    /// 7.
    /// </summary>
    private int GetAppropriateLineLength(TextView view, int line) {
      const int minimumLength = 5;
      int newLength = view.LengthOfLine(line) + 1;
      while (true) {
        if (view.LineOffsetIsVisible(line, newLength))
            break;
        if (newLength <= this.MinimumLength)
            break;
        if (newLength <= minimumLength)
          break;
        newLength--;
      }
      return newLength;
    }

    /// <summary>
    /// Removes the editor mouse handler that OnInit adds, so a disposed picker no longer reacts to
    /// clicks.
    /// </summary>
    protected override void OnDispose() {
      base.OnDispose();
      EventNexus.EditorMouseDown -= new EditorMouseEventHandler(ehEditorMouseDown);
    }

    /// <summary>
    /// Any mouse click in the editor while picking cancels it, as if Esc were pressed.
    /// </summary>
    private void ehEditorMouseDown(EditorMouseEventArgs ea) {
      if (!IsActive)
        return;
      Cancel();
    }

    /// <summary>
    /// Opens every collapsed region that encloses the picker start and scrolls it into view before
    /// drawing the adornment. Otherwise the marker could sit inside hidden text. Does nothing when
    /// the view is gone or the document has no file node.
    /// </summary>
    protected void EnsurePickerIsVisible() {
      if (ActiveView == null || ActiveView.IsDisposed)
        return;
      TextDocument document = ActiveView.TextDocument;
      if (document == null || document.FileNode == null)
        return;
      DevExpress.CodeRush.StructuralParser.SourcePoint hintStart = GetHintSourcePoint();
      DevExpress.CodeRush.StructuralParser.SourcePoint start = GetPickerStartSourcePoint();
      _NavigationHelper.ExpandParentRegions(start);
      ActiveView.EnsureSpanIsVisible(start, start);
      AddPickerAdornment(document);
    }

    /// <summary>
    /// Clearing the field after removal makes repeated calls harmless. This runs before every move
    /// and from Hide.
    /// </summary>
    private void DeletePickerAdornment(TextDocument document) {
      if (document == null || _PickerAdornment == null)
        return;
      DocumentAdornmentsHost docAdornmentsHost = document.GetAdornmentsHost();
      if (docAdornmentsHost == null)
        return;
      docAdornmentsHost.RemoveAdornment(_PickerAdornment);
      _PickerAdornment = null;
    }

    /// <summary>
    /// Silent starts accept without showing anything, so no adornment is created for them.
    /// </summary>
    private void AddPickerAdornment(TextDocument document) {
      if (document == null)
        return;
      if (_Silent)
        return;
      TextView view = TextView.Active;
      DocumentAdornmentsHost docAdornmentsHost = document.GetAdornmentsHost();
      if (docAdornmentsHost == null)
        return;
      _PickerAdornment = GetPickerAdornment();
      if (_PickerAdornment == null)
        return;
      docAdornmentsHost.AddAdornment("CR_Outlining", _PickerAdornment);
    }

    /// <summary>
    /// The adornment lies on the location's line, from the location offset to the column given by
    /// CalculatePickerLength.
    /// </summary>
    private TargetPickerDocumentAdornment GetPickerAdornment() {
      DocPoint startPoint = new DevExpress.CodeRush.Core.DocPoint(_Location.Line, 0, _Location.Offset, 0);
      DocPoint endPoint = new DevExpress.CodeRush.Core.DocPoint(_Location.Line, 0, CalculatePickerLength(), 0);
      return new TargetPickerDocumentAdornment("", ActiveView, startPoint, endPoint);
    }



    /// <summary>
    /// The hint is anchored at the right end of the marker. Example: offset 4 and picker length 30
    /// give column 34 on the location line.
    /// </summary>
    protected DevExpress.CodeRush.StructuralParser.SourcePoint GetHintSourcePoint() {
      int hintLine = Location.Line;
      int hintPickerOffset = Location.Offset + CalculatePickerLength();
      return new DevExpress.CodeRush.StructuralParser.SourcePoint(hintLine, hintPickerOffset);
    }

    protected DevExpress.CodeRush.StructuralParser.SourcePoint GetPickerStartSourcePoint() {
      int hintLine = Location.Line;
      int hintPickerOffset = Location.Offset;
      return new DevExpress.CodeRush.StructuralParser.SourcePoint(hintLine, hintPickerOffset);
    }

    /// <summary>
    /// Returns false when the hint column cannot be mapped to view coordinates. When there is both
    /// a BigHint and Code, the point is lifted by the message hint height plus a third of the line
    /// height, which leaves room for the code preview below. Example: hint height 40, line height
    /// 18 lifts it by 46 pixels. A MessageHintBase is created here if needed, only to read its
    /// height.
    /// </summary>
    protected bool GetHintPoint(out Point point) {
      DevExpress.CodeRush.StructuralParser.SourcePoint hintPoint = GetHintSourcePoint();
      if(ActiveView.GetPoint(hintPoint.Line, hintPoint.Offset, out point)) {
        point = ActiveView.ToScreenPoint(point);
        if(BigHint != null) {
          if((Code != null) && (Code != string.Empty)) {
            if (_MessageHint == null)
              _MessageHint = new MessageHintBase();
            int margin = ActiveView.LineHeight / 3;
            point = new Point(point.X, point.Y - _MessageHint.Height - margin);
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Keeps the hint that ShowAt returns and clears it again on Closed, then sticks it so it stays
    /// attached to the view.
    /// </summary>
    protected void StartBigHint() {
      Point hintPoint = Point.Empty;
      if(BigHint != null && GetHintPoint(out hintPoint)) {
        _MessageHint = BigHint.ShowAt(hintPoint);
        (_MessageHint as Form).Closed += new EventHandler(MessageHint_Closed);
        StickBigHint();
      }
    }

    /// <summary>
    /// Runs only when Code is set. It creates or reuses the preview window and its BigHint, and
    /// places the window below the message hint before sticking it.
    /// </summary>
    protected void StartCodePreviewBigHint() {
      if(Code == null || Code == string.Empty)
        return;
      RequestCodePreviewBigHint();
      RequestCodePreviewHint();
      if(_CodePreviewBigHint != null && _CodePreviewWindow != null) {
        Point hintPoint = Point.Empty;
        if(GetHintPoint(out hintPoint)) {
          hintPoint = CorrectPreviewWindowLocation(hintPoint);
          (_CodePreviewWindow.Hint as Form).Location = hintPoint;
        }
      }
      StickCodePreviewBigHint();
    }

    private Point CorrectPreviewWindowLocation(Point point) {
      Point newPoint = point;
      int lineHeight = ActiveView.LineHeight;
      if (_CodePreviewWindow != null && ((_CodePreviewWindow.Hint) != null)) {

        Point initPoint = ActiveView.GetPoint(_Location.Line, _Location.Offset);
        initPoint = ActiveView.GetScreenPoint(initPoint);

        int buffer = 3;
        if (point.X <= initPoint.X + 15) {
          buffer = lineHeight;
        }
        if (((_CodePreviewWindow.Hint) as Form).Width + 30 >= ActiveView.ScreenBounds.Width) {
          buffer = lineHeight;
        }

        newPoint = new Point(point.X, point.Y + buffer);
      }
      if (_MessageHint != null) {
        newPoint = new Point(point.X, point.Y + _MessageHint.Height + lineHeight * 2 / 3);
      }
      return newPoint;
    }

    /// <summary>
    /// Registers the window with CodePreviewWindowManager as well. HideCodePreviewBigHint removes
    /// it from the manager again.
    /// </summary>
    protected void StickCodePreviewBigHint() {
      if(Code == null || Code == string.Empty || _CodePreviewBigHint == null || _CodePreviewWindow == null)
        return;
      _CodePreviewBigHint.StickToTextView(_CodePreviewWindow.Hint, ActiveView, (_CodePreviewWindow.Hint as Form).Location);
      CodePreviewWindowManager.AddWindow(_CodePreviewWindow.Hint as CodePreviewWindowHint);
    }

    protected void StickBigHint() {
      if(_MessageHint != null)
        BigHint.StickToTextView(_MessageHint, ActiveView, (_MessageHint as Form).Location);
    }

    /// <summary>
    /// Unsticks only when the stuck hint is this picker's window, so a hint stuck by other code
    /// stays put.
    /// </summary>
    protected void UnStickCodePreviewBigHint() {
      if(_CodePreviewWindow != null && _CodePreviewBigHint != null) {
        if(_CodePreviewWindow.Hint == _CodePreviewBigHint.StuckHint)
          _CodePreviewBigHint.UnstickFromTextView();
      }
    }

    /// <summary>
    /// Same ownership check as for the preview: only this picker's message hint is released.
    /// </summary>
    protected void UnStickBigHint() {
      if(_MessageHint != null) {
        if(_MessageHint == BigHint.StuckHint)
          BigHint.UnstickFromTextView();
      }
    }

    /// <summary>
    /// Shows the kept message hint again after HideHinting and sticks both hints. Shortcut hints
    /// are shown even when no message hint exists.
    /// </summary>
    protected override void ShowHinting() {
      Point hintPoint = Point.Empty;
      if(_MessageHint != null && GetHintPoint(out hintPoint)) {
        _MessageHint.ShowAt(hintPoint);
        StickBigHint();
        StickCodePreviewBigHint();
      }
      ShowShortcutsHint();
    }

    /// <summary>
    /// Unstick, move, then stick again, so the stuck position records the new location rather than
    /// the old one.
    /// </summary>
    protected void MoveCodePreviewHintToPicker() {
      if(_CodePreviewWindow == null)
        return;
      UnStickCodePreviewBigHint();
      Point hintPoint = Point.Empty;
      if(GetHintPoint(out hintPoint)) {
        hintPoint = CorrectPreviewWindowLocation(hintPoint);
        (_CodePreviewWindow.Hint as Form).Location = hintPoint;
        StickCodePreviewBigHint();
      }
    }

    /// <summary>
    /// Same unstick, move and restick order as the preview window, applied to the message hint.
    /// </summary>
    protected void MoveHintToPicker() {
      if(_MessageHint == null)
        return;
      UnStickBigHint();
      Point hintPoint = Point.Empty;
      if(GetHintPoint(out hintPoint)) {
        (_MessageHint as Form).Location = hintPoint;
        StickBigHint();
      }
    }

    private void HideShortcutHinting() {
      if(ShortcutsHint != null)
        DevExpress.CodeRush.Core.CodeRush.Hints.HideShortcutsHint(true);
    }

    /// <summary>
    /// Hides the message hint but keeps the reference, so ShowHinting can show it again.
    /// StopBigHint is what discards it.
    /// </summary>
    private void HideBigHint() {
      if(_MessageHint == null)
        return;
      if(_MessageHint.Visible) {
        BigHint.UnstickFromTextView();
        _MessageHint.Hide();
      }
    }

    /// <summary>
    /// Hiding also removes the window from CodePreviewWindowManager, which matches the AddWindow
    /// call made when sticking.
    /// </summary>
    private void HideCodePreviewBigHint() {
      if(_CodePreviewWindow == null)
        return;
      if(_CodePreviewWindow.Hint.Visible) {
        _CodePreviewBigHint.UnstickFromTextView();
        _CodePreviewWindow.Hint.Hide();
        CodePreviewWindowManager.RemoveWindow(_CodePreviewWindow.Hint as CodePreviewWindowHint);
      }
    }

    protected override void HideHinting() {
      HideShortcutHinting();
      HideBigHint();
      HideCodePreviewBigHint();
    }

    /// <summary>
    /// Drops the preview window, so the next start builds a new one through RequestCodePreviewHint.
    /// </summary>
    protected void StopCodePreviewBigHint() {
      if(_CodePreviewBigHint != null && _CodePreviewWindow != null) {
        _CodePreviewWindow.HidePreview();
        _CodePreviewWindow = null;
        _CodePreviewBigHint.UnstickFromTextView();
      }
      HideShortcutHinting();
    }

    /// <summary>
    /// Nulls the message hint so a later start creates a new one instead of reusing a hidden
    /// window.
    /// </summary>
    protected void StopBigHint() {
      if(BigHint != null && _MessageHint != null) {
        _MessageHint.Hide();
        _MessageHint = null;
        BigHint.UnstickFromTextView();
      }
    }

    private void ShowShortcutsHint() {
      if(ShortcutsHint != null)
        ShortcutsHint.Show();
    }

    /// <summary>
    /// Order matters: the location must exist before visibility and adornment use it, and the hints
    /// need the scrolled view to find screen points. The caret is hidden so only the marker shows;
    /// OnStop shows it again.
    /// </summary>
    private void StartWithPicker(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start) {
      if(view == null)
        throw new ArgumentNullException("view", "Text view can't be null");
      if(start == null)
        throw new ArgumentNullException("start", "Start element can't be null");
      _Silent = false;
      InitializeLocation(start);
      EnsurePickerIsVisible();
      Refresh();
      if((ActiveView != null))
        ActiveView.HideCaret();
      StartBigHint();
      StartCodePreviewBigHint();
      ShowShortcutsHint();
    }

    /// <summary>
    /// Sets the silent flag first so no adornment is drawn, then accepts at once. When afterTarget
    /// is true, the location is flagged as under the active element. When false, the location is
    /// left as constructed.
    /// </summary>
    private void StartSilent(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, bool afterTarget) {
      if(view == null)
        throw new ArgumentNullException("view", "Text view can't be null");
      if(start == null)
        throw new ArgumentNullException("start", "Start element can't be null");
      _Silent = true;
      InitializeLocation(start);
      if(afterTarget)
        Location.IsUnderActive = afterTarget;
      base.Accept();
    }

    /// <summary>
    /// Reuses an existing window but adds the current Code on every call, then prepares the
    /// preview.
    /// </summary>
    private void RequestCodePreviewHint() {
      if(_CodePreviewWindow == null) {
        _CodePreviewWindow = new CodePreviewWindow();
      }
      _CodePreviewWindow.AddCode(_Code);
      _CodePreviewWindow.PreparePreview();
    }

    private void RequestCodePreviewBigHint() {
      if (_CodePreviewBigHint == null) {
        _CodePreviewBigHint = new BigHint();
      }
    }

    /// <summary>
    /// Runs once per picker. It subscribes to editor mouse downs, copies the current static colors
    /// into a new InsertionPoint, and sets MinimumLength to 10.
    /// </summary>
    protected override void OnInit() {
      base.OnInit();
      EventNexus.EditorMouseDown += new EditorMouseEventHandler(ehEditorMouseDown);
      InsertionPoint = new InsertionPoint();
      InsertionPoint.LineColor = LineColor;
      InsertionPoint.ArrowLineColor = LineColor;
      InsertionPoint.ArrowFillColor = FillColor;
      MinimumLength = 10;
      ShowHint = false;
      _NavigationHelper = new RegionExpander();
      _Options = new TargetPickerOptions();
      _State = null;
    }

    /// <summary>
    /// The hints are unstuck first because EnsurePickerIsVisible may scroll. They are then placed
    /// next to the new location and stuck again before listeners and repaint.
    /// </summary>
    private void OnAfterMove() {
      UnStickBigHint();
      UnStickCodePreviewBigHint();
      EnsurePickerIsVisible();
      MoveHintToPicker();
      MoveCodePreviewHintToPicker();
      OnLocationChanged();
      Refresh();
    }

    /// <summary>
    /// The old adornment must go before the location changes, since it was built from the old line
    /// and offset.
    /// </summary>
    private void OnBeforeMove() {
      DeletePickerAdornment(ActiveDocument);
    }

    /// <summary>
    /// Each move override follows the same pattern: drop the adornment, run the base handler,
    /// invalidate, move the location, then run OnAfterMove.
    /// </summary>
    protected override void OnMoveDown(int steps) {
      OnBeforeMove();
      base.OnMoveDown(steps);
      Hide();
      Location.MoveDown(steps);
      OnAfterMove();
    }

    protected override void OnMoveUp(int steps) {
      OnBeforeMove();
      base.OnMoveUp(steps);
      Hide();
      Location.MoveUp(steps);
      OnAfterMove();
    }

    protected override void OnMovePageUp() {
      OnBeforeMove();
      base.OnMovePageUp();
      Hide();
      Location.MovePageUp();
      OnAfterMove();
    }

    protected override void OnMovePageDown() {
      OnBeforeMove();
      base.OnMovePageDown();
      Hide();
      Location.MovePageDown();
      OnAfterMove();
    }

    protected override void OnMoveHome() {
      OnBeforeMove();
      base.OnMoveHome();
      Hide();
      Location.MoveHome();
      OnAfterMove();
    }

    protected override void OnMoveEnd() {
      OnBeforeMove();
      base.OnMoveEnd();
      Hide();
      Location.MoveEnd();
      OnAfterMove();
    }

    /// <summary>
    /// Location, view and state are captured before Stop, because OnStop nulls _Location, _State
    /// and the active view. The chosen point is stored in the document as the "$ZenmeRix$"
    /// insertion point, using the drop target's line and character offset.
    /// </summary>
    protected override void OnAccept() {
      base.OnAccept();
      EditPoint point = Location.DropTargetEditPoint(ActiveDocument);
      ActiveDocument.StoreInsertionPoint("$ZenmeRix$", new DevExpress.CodeRush.StructuralParser.SourcePoint(point.Line, point.LineCharOffset));
      TargetPickerLocation location = Location;
      TextView view = ActiveDocument.ActiveView;
      object state = _State;
      OnBeforeStop(view, location);
      Stop();
      OnTargetSelected(location, state);
      if (_CenterLocationAfterSelect && view != null)
        view.CenterLine(location.Position.Line);
    }

    /// <summary>
    /// Expands the regions around the chosen location once more with a false flag before stopping.
    /// It is virtual so derived pickers can prepare the view differently.
    /// </summary>
    protected virtual void OnBeforeStop(TextView view, TargetPickerLocation location) {
      if (view == null || view.IsDisposed || location == null)
        return;
      TextDocument document = view.TextDocument;
      if (document == null || document.FileNode == null)
        return;
      DevExpress.CodeRush.StructuralParser.SourcePoint start = new DevExpress.CodeRush.StructuralParser.SourcePoint(location.Line, location.Offset);
      _NavigationHelper.ExpandParentRegions(start, false);
    }

    /// <summary>
    /// Stop runs before OnCanceled, so Canceled handlers see a stopped picker and the restored
    /// initial view.
    /// </summary>
    protected override void OnCancel() {
      base.OnCancel();
      Stop();
      OnCanceled();
    }

    /// <summary>
    /// Tears down in reverse of start: region state, caret, hints, adornment, then the location,
    /// the state and the view.
    /// </summary>
    protected override void OnStop() {
      _NavigationHelper.CleanUp();
      Deactivate();
      if(ActiveView != null)
        ActiveView.ShowCaret();
      StopBigHint();
      StopCodePreviewBigHint();
      HideShortcutHinting();
      Hide();
      _Location = null;
      _State = null;
      SetActiveView(null);
      base.OnStop();
    }

    /// <summary>
    /// Empty override: the marker is drawn through the adornment and the public Paint method, not
    /// here.
    /// </summary>
    protected override void OnPaint(EditorPaintEventArgs ea) {
    }

    protected override bool SupportsVerticalMoves {
      get { return true; }
    }

    [Category("Behaviour")]
    [DefaultValue(false)]
    [Description("Set this property to true if the target picker location should be accepted by an alpha-numeric key.")]
    public bool AcceptOnAlphaChar {
      get { return _AcceptOnAlphaChar; }
      set { _AcceptOnAlphaChar = value; }
    }

    [Browsable(false)]
    public InsertionPoint InsertionPoint {
      get { return _InsertionPoint; }
      set {
        if(_InsertionPoint == value) return;
        _InsertionPoint = value;
      }
    }

    [Browsable(false)]
    public TargetPickerLocation Location {
      get { return _Location; }
    }

    /// <summary>
    /// Lower bound for CalculatePickerLength, and one of the stop points for shrinking in
    /// GetAppropriateLineLength.
    /// </summary>
    [Category("Behaviour")]
    [DefaultValue(10)]
    [Description("Gets or sets the minimum number of chars that target picker could have.")]
    public int MinimumLength {
      get { return _MinimumLength; }
      set {
        if(_MinimumLength == value) return;
        _MinimumLength = value;
      }
    }

    [Category("Hint")]
    [DefaultValue(false)]
    [Description("Gets or sets flag that determines whether hint is shown.")]
    public bool ShowHint {
      get {
        return _ShowHint;
      }
      set {
        if(_ShowHint == value) return;
        _ShowHint = value;
      }
    }

    [Browsable(false)]
    public TargetPickerOptions Options {
      get { return _Options; }
    }

    /// <summary>
    /// A non-empty value turns on the code preview window and makes GetHintPoint lift the message
    /// hint above it.
    /// </summary>
    [Category("Hint")]
    [Description("Gets or sets inserting code that will be shown when picker is started.")]
    public string Code {
      get { return _Code; }
      set {
        _Code = value;
      }
    }

    [DefaultValue(false)]
    [Description("Should be set to true if target location must be centered after refactoring applied.")]
    public bool CenterLocationAfterSelect {
      get {
        return _CenterLocationAfterSelect;
      }
      set {
        _CenterLocationAfterSelect = value;
      }
    }

    [Category("Hint")]
    [Description("Gets or sets BigHint that will be shown when picker is started.")]
    public BigHint BigHint {
      get { return _BigHint; }
      set {
        if(_BigHint == value)
          return;
        _BigHint = value;
      }
    }

    [Category("Hint")]
    [Description("Gets or sets ShortcutsHint that will be shown when picker is started.")]
    public ShortcutsHint ShortcutsHint {
      get { return _ShortcutsHint; }
      set {
        if(_ShortcutsHint == value)
          return;
        _ShortcutsHint = value;
      }
    }

    /// <summary>
    /// The static color properties write into the shared Appearance, so a change affects every
    /// picker. An instance's InsertionPoint takes the new values at its next Paint.
    /// </summary>
    public static Color LineColor {
      get {
        return Appearance.LineColor;
      }
      set {
        if(Appearance.LineColor == value)
          return;
        Appearance.LineColor = value;
      }
    }

    public static Color FillColor {
      get {
        return Appearance.FillColor;
      }
      set {
        if(Appearance.FillColor == value)
          return;
        Appearance.FillColor = value;
      }
    }

    public static int FillOpacity {
      get {
        return Appearance.FillOpacity;
      }
      set {
        if(Appearance.FillOpacity == value)
          return;
        Appearance.FillOpacity = value;
      }
    }

    /// <summary>
    /// Recreated on demand if set to null, so the static colors never read from null.
    /// </summary>
    public static TargetPickerAppearance Appearance {
      get {
        if(_Appearance == null)
          _Appearance = new TargetPickerAppearance();
        return TargetPicker._Appearance;
      }
      set {
        if(TargetPicker._Appearance == value)
          return;
        TargetPicker._Appearance = value;
      }
    }

    /// <summary>
    /// Taken from the view that was active when Start was called, and restored in OnCanceled.
    /// </summary>
    [Browsable(false)]
    public ViewPosition InitialViewPosition {
      get { return _InitialViewPosition; }
    }

    public virtual void InitializeLocation(DevExpress.CodeRush.StructuralParser.LanguageElement start) {
      _Location = new TargetPickerLocation(start, Options);
    }

    /// <summary>
    /// The Start overloads chain down to the five-argument form. The defaults are the active method
    /// or property as the start element, UsePicker as the mode and null as the state.
    /// </summary>
    public override void Start(TextView view) {
      Start(view, DevExpress.CodeRush.Core.CodeRush.Source.ActiveMethodOrProperty);
    }

    public void Start(TextView view, object state) {
      Start(view, DevExpress.CodeRush.Core.CodeRush.Source.ActiveMethodOrProperty, state);
    }

    public void Start(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start) {
      Start(view, start, InsertCode.UsePicker);
    }

    public void Start(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, object state) {
      Start(view, start, InsertCode.UsePicker, state);
    }

    public void Start(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, InsertCode insertAt) {
      Start(view, start, insertAt, null);
    }

    /// <summary>
    /// The initial view is whatever text view is active now, which may differ from the view the
    /// picker runs in.
    /// </summary>
    public void Start(TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, InsertCode insertAt, object state) {
      if (start == null)
        throw new ArgumentNullException("start");
      TextView initialView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
      Start(initialView, view, start, insertAt, state);
    }

    /// <summary>
    /// The initial position is captured before InternalStart switches views. State is stored before
    /// the switch because silent modes accept right away and OnAccept reads _State. The region
    /// helper is initialized before any start path expands regions.
    /// </summary>
    public void Start(TextView initialView, TextView view, DevExpress.CodeRush.StructuralParser.LanguageElement start, InsertCode insertAt, object state) {
      if (start == null)
        throw new ArgumentNullException("start");
      if(initialView != null)
        _InitialViewPosition = initialView.GetPosition();
      base.InternalStart(view);
      _State = state;
      _NavigationHelper.Initialize(ActiveDocument);
      switch (insertAt) {
        case InsertCode.UsePicker:
          StartWithPicker(view, start);
          break;
        case InsertCode.BeforeTarget:
          StartSilent(view, start, false);
          break;
        case InsertCode.AfterTarget:
          StartSilent(view, start, true);
          break;
        case InsertCode.AfterBlockStart:
        case InsertCode.AfterLowerMember:
          StartWithPickerAt(view, start, insertAt);
          break;
      }
    }

    /// <summary>
    /// Invalidates the view and removes the adornment; the location is kept so the marker can be
    /// redrawn.
    /// </summary>
    public void Hide() {
      ActiveView.Invalidate();
      DeletePickerAdornment(ActiveDocument);
    }

    /// <summary>
    /// Copies the static colors and opacity before each paint, so appearance changes made after
    /// OnInit still show.
    /// </summary>
    public void Paint(EditorPaintEventArgs ea) {
      InsertionPoint.LineColor = LineColor;
      InsertionPoint.ArrowLineColor = LineColor;
      InsertionPoint.ArrowFillColor = FillColor;
      InsertionPoint.ArrowFillOpacity = FillOpacity;
      InsertionPoint.Paint(ea, Location.Line, Location.Offset, CalculatePickerLength());
    }

    /// <summary>
    /// Invalidates the whole view.
    /// </summary>
    public override void Refresh() {
      if(ActiveView == null)
        return;
      Rectangle clipBounds = this.InsertionPoint.CalculateBounds(ActiveView, Location.Line, Location.Offset, CalculatePickerLength());
      ActiveView.Invalidate();
    }

    /// <summary>
    /// Falls back to 1 when there is no bottom element or view, then applies MinimumLength.
    /// Example: visible length 30 with minimum 10 gives 30; no bottom element gives max(1, 10) =
    /// 10.
    /// </summary>
    public int CalculatePickerLength() {
      int result = 1;
      if(Location.BottomElement != null && ActiveView != null)
        result = GetAppropriateLineLength(ActiveView, Location.Position.Line);
      result = Math.Max(result, MinimumLength);
      return result;
    }

    /// <summary>
    /// The static Paint overloads draw a standalone marker into any Graphics. This one uses the
    /// shared appearance.
    /// </summary>
    public static void Paint(Graphics g, Rectangle rectangle) {
      InsertionPoint point = new InsertionPoint();
      point.ArrowFillColor = FillColor;
      point.ArrowFillOpacity = FillOpacity;
      point.ArrowLineColor = LineColor;
      point.LineColor = LineColor;
      point.Paint(g, rectangle);
    }

    /// <summary>
    /// This overload sets no opacity, so the new InsertionPoint keeps its own default.
    /// </summary>
    public static void Paint(Graphics g, Rectangle rectangle, Color lineColor, Color fillColor) {
      InsertionPoint point = new InsertionPoint();
      point.ArrowFillColor = fillColor;
      point.ArrowLineColor = lineColor;
      point.LineColor = lineColor;
      point.Paint(g, rectangle);
    }

    public static void Paint(Graphics g, Rectangle rectangle, Color lineColor, Color fillColor, int fillOpacity) {
      InsertionPoint point = new InsertionPoint();
      point.ArrowFillColor = fillColor;
      point.ArrowFillOpacity = fillOpacity;
      point.ArrowLineColor = lineColor;
      point.LineColor = lineColor;
      point.Paint(g, rectangle);
    }

    /// <summary>
    /// Uses the given appearance instead of the shared one. A null appearance would throw on the
    /// first property read.
    /// </summary>
    public static void Paint(Graphics g, Rectangle rectangle, TargetPickerAppearance appearance) {
      InsertionPoint point = new InsertionPoint();
      point.ArrowFillColor = appearance.FillColor;
      point.ArrowFillOpacity = appearance.FillOpacity;
      point.ArrowLineColor = appearance.LineColor;
      point.LineColor = appearance.LineColor;
      point.Paint(g, rectangle);
    }

    protected virtual void OnTargetSelected(TargetPickerLocation location) {
      OnTargetSelected(location, null);
    }

    /// <summary>
    /// One args object is reused for every raise and cleared afterwards, so handlers should not
    /// keep it past the call.
    /// </summary>
    protected virtual void OnTargetSelected(TargetPickerLocation location, object state) {
      if(TargetSelected != null) {
        if(_TargetSelectedArgs == null)
          _TargetSelectedArgs = new TargetSelectedEventArgs();
        _TargetSelectedArgs.SetValues(location, state);
        TargetSelected(this, _TargetSelectedArgs);
        _TargetSelectedArgs.ClearValues();
      }
    }

    /// <summary>
    /// Reactivates the document that was active at start and restores its position before telling
    /// subscribers.
    /// </summary>
    protected virtual void OnCanceled() {
      if(_InitialViewPosition != null) {
        DevExpress.CodeRush.Core.CodeRush.File.Activate(_InitialViewPosition.FullDocName);
        _InitialViewPosition.Restore();
      }
      if(Canceled != null) {
        EventArgs args = new EventArgs();
        Canceled(this, args);
      }
    }

    /// <summary>
    /// Passes the live Location object rather than a copy.
    /// </summary>
    protected virtual void OnLocationChanged() {
      if(LocationChanged != null)
        LocationChanged(this, Location);
    }

    [Category("CodeRush")]
    [Description("Occurs when a target location is selected (e.g., by pressing Enter).")]
    public event TargetSelectedEventHandler TargetSelected;
    [Category("CodeRush")]
    [Description("Occurs when the target picker is canceled (e.g., by pressing Esc).")]
    public event EventHandler Canceled;
    [Category("CodeRush")]
    [Description("Occurs whenever the target picker location is moved.")]
    public event LocationChangedEventHandler LocationChanged;

    


    /// <summary>
    /// Shared by all pickers; see the static constructor and the Appearance property.
    /// </summary>
    private static TargetPickerAppearance _Appearance;
    protected TargetPickerLocation _Location;
    private TextDocumentAdornment _PickerAdornment;
    private InsertionPoint _InsertionPoint;
    private TargetPickerOptions _Options;
    private bool _ShowHint;
    /// <summary>
    /// True only for BeforeTarget and AfterTarget starts, and blocks adornment creation.
    /// </summary>
    private bool _Silent;
    private bool _AcceptOnAlphaChar;
    private int _MinimumLength;
    private BigHint _BigHint;
    private ShortcutsHint _ShortcutsHint;
    private MessageHintBase _MessageHint;

    private RegionExpander _NavigationHelper;
    private TargetSelectedEventArgs _TargetSelectedArgs;
    /// <summary>
    /// Opaque caller value handed back through TargetSelected and cleared on stop.
    /// </summary>
    private object _State;

    private string _Code;
    private BigHint _CodePreviewBigHint;

    /// <summary>
    /// Forgets a message hint closed by the user, so the next start creates a fresh one.
    /// </summary>
    private void MessageHint_Closed(object sender, EventArgs e) {
      _MessageHint = null;
    }
    private CodePreviewWindow _CodePreviewWindow;

    private ViewPosition _InitialViewPosition;
    private bool _CenterLocationAfterSelect;
  }
}
