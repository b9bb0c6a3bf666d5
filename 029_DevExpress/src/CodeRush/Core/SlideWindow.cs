/*
 * Shows a popup by sliding it. Show sizes the form and takes its position and slide direction from
 * a LocationInternalChanged handler or from GetLocation. It renders DrawContent into the
 * BackgroundImage, then runs a blocking loop that moves the form and recomputes its clipping
 * Region until every slide rectangle fits. Region building shares _RegionRectYPos, _RegionFits,
 * _MaxRegionHeight and _FullExpand across the region calculators, AddRectangleToPath and
 * GetNextRectHeight, so those calls must not interleave. SlideDownHide runs the reveal in reverse
 * and then closes the form. Subclasses supply the size, location, content and the bands that make
 * up the region.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using DevExpress.CodeRush.Common;
  using DevExpress.CodeRush.Win32;

  /// <summary>
  /// Borderless topmost form revealed by clipping its Region in steps while moving it, so it seems
  /// to slide out of an edge. Each step is shown and reported through SlideStepDone; the form
  /// closes when ZenmeRix unloads.
  /// </summary>
  public class SlideWindow : Form {
    const int WS_EX_NOACTIVATE = 134217728;
    const int WS_EX_TOOLWINDOW = 128;
    
    /// <summary>
    /// True slides down and reveals the bottom rows first; false slides up and reveals the top rows
    /// first.
    /// </summary>
    bool _InvertSlide = false;
    bool _RegionFits = false;
    /// <summary>
    /// Moving edge while bands are added. It starts at 0 and grows for slide-up, or starts at
    /// Height and shrinks for slide-down.
    /// </summary>
    int _RegionRectYPos = 0;
    int _MaxRegionHeight = 0;
    /// <summary>
    /// Set once all bands fit; it ends the appear loops. Reset by OnBeforeShow and SlideDownHide.
    /// </summary>
    bool _FullExpand = false;
    /// <summary>
    /// Rows revealed so far. The appear loops can push it past Height on the final step.
    /// </summary>
    int _NumLinesToShow = 0;
    IContainer components;
    protected bool InvertSlide {
      get { return _InvertSlide; }
      set { _InvertSlide = value; }
    }
    AnimationSpeed _AnimationSpeed = AnimationSpeed.Normal;
    public virtual AnimationSpeed AnimationSpeed {
      get { return _AnimationSpeed; }
      set { _AnimationSpeed = value; }
    }
    public virtual ShortcutsHint ShortcutsHint {
      get { return null; }
      set { }
    }
    protected override System.Windows.Forms.CreateParams CreateParams {
      get {
        System.Windows.Forms.CreateParams createParams = base.CreateParams;
        // Assigning rather than OR-ing replaces every base extended style. The form never takes
        // focus and stays off the taskbar.
        createParams.ExStyle = SlideWindow.WS_EX_NOACTIVATE | SlideWindow.WS_EX_TOOLWINDOW;
        return createParams;
      }
    }

    public event LocationInternalChangedEventHandler LocationInternalChanged;
    public event SlideStepDoneEventHandler SlideStepDone;
    // Constructors
    public SlideWindow() {
      InitializeComponent();
      EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
    }

    private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
      Close();
    }

    /// <summary>
    /// The caller owns the returned bitmap.
    /// </summary>
    private Image GetBackgroundImage() {
      Image imgDrawTo = new Bitmap(Width, Height);

      using (Graphics g = Graphics.FromImage(imgDrawTo)) {
        DrawContent(g);
      }
      return imgDrawTo;
    }

    /// <summary>
    /// Assigns the new image before disposing the old one, so the form never holds a disposed
    /// image.
    /// </summary>
    private void CreateBackgroundImage() {
      Image backgroundImage = GetBackgroundImage();
      if (backgroundImage != null) {
        Image oldImage = BackgroundImage;
        BackgroundImage = backgroundImage;
        if (oldImage != null)
          oldImage.Dispose();
      }
    }

    private bool AddRectangleToPath(GraphicsPath graphicsPath, int width, int idealHeight) {
      return AddRectangleToPath(graphicsPath, 0, width, idealHeight);
    }

    /// <summary>
    /// Adds one band, clipped so the region stays within _MaxRegionHeight. It returns false when
    /// nothing was added or the band had to be cut, which ends the caller's loop before _FullExpand
    /// is set.
    /// </summary>
    private bool AddRectangleToPath(GraphicsPath graphicsPath, int xPos, int width, int idealHeight) {
      if (idealHeight <= 0)
        return false;
      if (width <= 0)
        return false;

      int rectHeight = GetNextRectHeight(idealHeight);
      if (rectHeight <= 0) {
        _RegionFits = false;
        return false;
      } else {
        if (InvertSlide)
          _RegionRectYPos -= rectHeight;
        graphicsPath.AddRectangle(new Rectangle(xPos, _RegionRectYPos, width, rectHeight));
        if (!InvertSlide)
          _RegionRectYPos += rectHeight;
      }
      return _RegionFits;
    }
    /// <summary>
    /// Only X, Width and Height are used; Y is ignored because bands stack from _RegionRectYPos.
    /// Overrides may return several bands, and they are revealed in order.
    /// </summary>
    protected virtual IEnumerable<Rectangle> GetSlideDownRectangles() {
      yield return new Rectangle(0, 0, Width, Height);
    }
    /// <summary>
    /// Example with Height 100 and maxHeight 30: one band gets height 30 at y=70, so only the
    /// bottom 30 rows show.
    /// </summary>
    private void CalculateSlideDownRegion(int maxHeight) {
      _MaxRegionHeight = maxHeight;
      GraphicsPath graphicsPath = new GraphicsPath();
      try {
        if (_MaxRegionHeight <= 0)
          return;

        _RegionFits = true;
        _RegionRectYPos = Height;

        foreach (Rectangle rectangle in GetSlideDownRectangles())
        {
            if (!AddRectangleToPath(graphicsPath, rectangle.X, rectangle.Width, rectangle.Height))
            {
                return;
            }
          
        }

        _FullExpand = true;
      } finally {
        // Runs even on early return, so maxHeight 0 leaves an empty path and an invisible form,
        // which is how each reveal starts.
        Region = new Region(graphicsPath);
        graphicsPath.Dispose();
      }
    }

    protected virtual IEnumerable<Rectangle> GetSlideUpRectangles() {
      yield return new Rectangle(0, 0, Width, Height);
    }
    private void CalculateSlideUpRegion(int maxHeight) {
      _MaxRegionHeight = maxHeight;
      GraphicsPath graphicsPath = new GraphicsPath();
      try {
        if (_MaxRegionHeight <= 0)
          return;

        _RegionFits = true;
        _RegionRectYPos = 0;

        foreach (Rectangle rectangle in GetSlideUpRectangles())
        {
            if (!AddRectangleToPath(graphicsPath, rectangle.X, rectangle.Width, rectangle.Height))
            {
                
                return;
                
            }
          
        }

        _FullExpand = true;
      } finally {
        Region = new Region(graphicsPath);
        graphicsPath.Dispose();
      }
    }
    /// <summary>
    /// Counts rows already used from the growing edge. With max 30, 20 used and 100 wanted, the
    /// band does not fit and 10 is returned.
    /// </summary>
    private int GetNextRectHeight(int newRectHeight) {
      int oldHeight;
      if (InvertSlide)
        oldHeight = Height - _RegionRectYPos;
      else
        oldHeight = _RegionRectYPos;
      _RegionFits = oldHeight + newRectHeight <= _MaxRegionHeight;
      if (_RegionFits)
        return newRectHeight;
      return _MaxRegionHeight - oldHeight;
    }

    /// <summary>
    /// remaining is the number of rows already hidden, so steps start at 2 and grow: hiding
    /// accelerates.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    private int GetHideDistanceToMove() {
      int distanceToMove;
      int remaining = Height - _NumLinesToShow;
      if (remaining < 5)
        distanceToMove = 2;
      else if (remaining < 10)
        distanceToMove = 4;
      else if (remaining < Height / 8)
        distanceToMove = 8;
      else if (remaining < Height / 4)
        distanceToMove = 16;
      else if (remaining < Height / 2)
        distanceToMove = 24;
      else
        distanceToMove = 32;
      if (AnimationSpeed == AnimationSpeed.Fast)
        distanceToMove *= 2;
      return distanceToMove;
    }

    /// <summary>
    /// remaining is the rows still to reveal. With Height 100, steps are 16 until remaining drops
    /// below 50, then 12, 8, 4, 2, 1; showing decelerates. Fast doubles each step.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    private int GetShowDistanceToMove() {
      int distanceToMove;
      int remaining = Height - _NumLinesToShow;
      if (remaining < 5)
        distanceToMove = 1;
      else if (remaining < 10)
        distanceToMove = 2;
      else if (remaining < Height / 8)
        distanceToMove = 4;
      else if (remaining < Height / 4)
        distanceToMove = 8;
      else if (remaining < Height / 2)
        distanceToMove = 12;
      else
        distanceToMove = 16;
      if (AnimationSpeed == AnimationSpeed.Fast)
        distanceToMove *= 2;
      return distanceToMove;
    }
    private void OnSlideStepDone(SlideType slideType) {
      if (SlideStepDone != null) {
        SlideStepDone(this, new SlideStepDoneEventArgs(slideType));
      }
    }
    /// <summary>
    /// The form moves down while the bottom rows are exposed, so the visible top edge stays at the
    /// starting Y plus Height. With no animation it jumps the full Height in one step.
    /// </summary>
    private void SlideDownAppear() {
      if (AnimationSpeed == AnimationSpeed.None) {
        CalculateSlideDownRegion(Height);
        Location = new Point(Location.X, Location.Y + Height);
        ShowWindow(this, Location);
        OnSlideStepDone(SlideType.SlideDown);
        return;
      }
      // _NumLinesToShow is 0 here, so the first displayed step is empty.
      CalculateSlideDownRegion(_NumLinesToShow);
      int distanceToMove = 16;
      do {
        ShowWindow(this, Location);
        OnSlideStepDone(SlideType.SlideDown);
        distanceToMove = GetShowDistanceToMove();
        Location = new Point(Location.X, Location.Y + distanceToMove);
        _NumLinesToShow += distanceToMove;
        CalculateSlideDownRegion(_NumLinesToShow);
      } while (!_FullExpand);
      ShowWindow(this, Location);
      OnSlideStepDone(SlideType.SlideDown);
    }
    /// <summary>
    /// The form moves up while the top rows are exposed, so the visible bottom edge stays at the
    /// starting Y.
    /// </summary>
    private void SlideUpAppear() {
      if (AnimationSpeed == AnimationSpeed.None) {
        CalculateSlideUpRegion(Height);
        Location = new Point(Location.X, Location.Y - Height);
        ShowWindow(this, Location);
        OnSlideStepDone(SlideType.SlideUp);
        return;
      }
      CalculateSlideUpRegion(_NumLinesToShow);
      int distanceToMove = 16;
      do {
        ShowWindow(this, Location);
        OnSlideStepDone(SlideType.SlideUp);
        distanceToMove = GetShowDistanceToMove();
        Location = new Point(Location.X, Location.Y - distanceToMove);
        _NumLinesToShow += distanceToMove;
        CalculateSlideUpRegion(_NumLinesToShow);
      } while (!_FullExpand);
      ShowWindow(this, Location);
      OnSlideStepDone(SlideType.SlideUp);
    }
    // Virtual Methods
    protected virtual Size GetSize() {
      return Size;
    }
    /// <summary>
    /// Expects an active text view. It aligns the form's right edge with the view's right edge and
    /// puts its top at the view's bottom, then converts to screen coordinates.
    /// </summary>
    protected virtual Point GetLocation() {
      TextView htv = CodeRush.TextViews.Active;
      Rectangle r = htv.Bounds;
      Point pt = new Point(r.Right, r.Bottom);
      pt.X -= Width; // Left edge however much it takes to create the form inside the right edge
      return htv.ToScreenPoint(pt);
    }
    /// <summary>
    /// Paints into the background bitmap, not in OnPaint; subclasses override this to draw real
    /// content.
    /// </summary>
    protected virtual void DrawContent(Graphics gr) {
      using (Brush brush = new SolidBrush(Color.Red)) {
        gr.FillRectangle(brush, 0, 0, Width, Height);
      }
    }
    protected void ShowWindow(IWin32Window window, Point position) {
      // SWP_NOSIZE makes the zero width and height ignored; the form is reasserted as topmost on
      // each step.
      NativeMethods.SetWindowPos(window, Constants.HWND_TOPMOST, position.X, position.Y, 0, 0, WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW);
    }
    protected virtual void CloseForm() {
      Close();
    }
    /// <summary>
    /// Overrides should call this, since the appear loops depend on these two values starting at
    /// zero and false.
    /// </summary>
    protected virtual void OnBeforeShow() {
      _NumLinesToShow = 0;
      _FullExpand = false;
    }
    internal void SlideDownHide() {
      SlideDownHide(false);
    }
    /// <summary>
    /// Uses the slide-up region logic and moves the form down, so the content sinks toward a fixed
    /// bottom edge. When the next step would go below zero rows, the loop exits and the form closes
    /// without drawing a partial step.
    /// </summary>
    internal void SlideDownHide(bool forceAnimate) {
      if (AnimationSpeed == AnimationSpeed.None && !forceAnimate) {
        CloseForm();
        return;
      }
      _FullExpand = false;
      _NumLinesToShow = Height;
      CalculateSlideUpRegion(_NumLinesToShow);
      TextView lTextView;
      try {
        lTextView = CodeRush.TextViews.Active;
      } catch {
        lTextView = null;
      }
      int distanceToMove = 2;
      do {
        distanceToMove = GetHideDistanceToMove();
        _NumLinesToShow -= distanceToMove;
        if (_NumLinesToShow < 0)
          break;
        CalculateSlideUpRegion(_NumLinesToShow);
        Location = new Point(Location.X, Location.Y + distanceToMove);
        ShowWindow(this, Location);
        InvalidateTextViewRegionIfNeeded(lTextView, distanceToMove);
      } while (_NumLinesToShow > 0);
      CloseForm();
    }
    /// <summary>
    /// Repaints the strip of the given height just above the form's new top, in view client
    /// coordinates, exposing the text the form had covered. Only views that implement IGdiTextView
    /// are repainted.
    /// </summary>
    private void InvalidateTextViewRegionIfNeeded(TextView lTextView, int lDistanceToMove) {
      IGdiTextView lGdiTextView = lTextView as IGdiTextView;
      if (lGdiTextView != null) {
        Point frmPt = new Point(Location.X, Location.Y - lDistanceToMove);
        Point ptClient = lTextView.ToClientPoint(frmPt);
        Rectangle repaintRect = new Rectangle(ptClient.X, ptClient.Y, Width, lDistanceToMove);
        lGdiTextView.Repaint(repaintRect);
      }
    }
    /// <summary>
    /// Hides Form.Show rather than overriding it. With no handler attached, Location and
    /// InvertSlide keep their current values. It returns only after the slide has finished.
    /// </summary>
    public void Show() {
      OnBeforeShow();
      Size = GetSize();
      if (LocationInternalChanged != null) {
        GetLocationEventArgs locationEventArgs = new GetLocationEventArgs();
        LocationInternalChanged(this, locationEventArgs);
        if (locationEventArgs.Handled) {
          Location = locationEventArgs.Location;
          InvertSlide = locationEventArgs.InvertSlide;
        } else {
          Location = GetLocation();
        }
      }
      CreateBackgroundImage();
      if (InvertSlide)
        SlideDownAppear();
      else
        SlideUpAppear();
    }
    #region Dispose(bool disposing)
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        // Unsubscribes so the static event no longer holds this form alive.
        EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region InitializeComponent()
    void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SlideWindow));
      SuspendLayout();
      // 
      // SlideWindow
      // 
      AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      ClientSize = new System.Drawing.Size(184, 131);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "SlideWindow";
      ShowInTaskbar = false;
      Text = "SlideWindow";
      ResumeLayout(false);
    }
    #endregion Windows Forms Designer generated code
    /// <summary>
    /// Call after content changes; the bitmap is rendered again before repainting.
    /// </summary>
    public void RefreshForm() {
      CreateBackgroundImage();
      Refresh();
    }
  }
  /// <summary>
  /// A handler sets Handled and fills Location and InvertSlide; otherwise the window uses
  /// GetLocation.
  /// </summary>
  public class GetLocationEventArgs {
    private Point _Location = Point.Empty;
    private bool _Handled = false;
    private bool _InvertSlide = false;
    public bool InvertSlide {
      get { return _InvertSlide; }
      set { _InvertSlide = value; }
    }
    public Point Location {
      get { return _Location; }
      set { _Location = value; }
    }
    public bool Handled {
      get { return _Handled; }
      set { _Handled = value; }
    }
  }
  public class SlideStepDoneEventArgs {
    public SlideStepDoneEventArgs() {
      _SlideType = SlideType.SlideDown;
    }
    public SlideStepDoneEventArgs(SlideType slideType) {
      _SlideType = slideType;
    }
    SlideType _SlideType;
    public SlideType SlideType {
      get { return _SlideType; }
      set { _SlideType = value; }
    }
  }
}
