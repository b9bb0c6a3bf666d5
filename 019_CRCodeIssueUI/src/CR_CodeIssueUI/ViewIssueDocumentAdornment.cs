using System;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Diagnostics.Internal;
using Rectangle = System.Drawing.Rectangle;

namespace CR_CodeIssueUI
{
  /// <summary>
  /// Document-scope Adornment used to paint a source issue indicator
  /// </summary>
  public class ViewIssueDocumentAdornment : TextDocumentAdornment
  {
    #region Constructors
    public ViewIssueDocumentAdornment(String feature, DocPoint start, DocPoint end, Color color, CodeIssue issue)
      : base(feature, start, end)
    {
      _Issue = issue;
      _Color = color;
    }
    #endregion

    #region Protected Members
    /// <summary>
    /// We need to return a ViewIssueViewAdornment that can paint its representation
    /// in the text view.
    /// </summary>
    /// <param name="feature">Scoped key</param>
    /// <param name="binding">IElementFrame that determines how the 
    /// adornment will be painted.</param>
    /// <returns>The new adornment.</returns>
    protected override TextViewAdornment NewAdornment(String feature, IElementFrame binding)
    {
      // Each view gets its own adornment built from the colour and issue captured at construction,
      // so every view shows the same marker.
      return new ViewIssueViewAdornment(feature, binding, _Color, _Issue);
    }
    /// <summary>
    /// Passes the text view to the adornment.
    /// </summary>
    /// <param name="adornment">The NewAdornment instance</param>
    /// <param name="view">The TextView we will render into</param>
    protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view)
    {
      // Only IssuesAdornmentBase instances receive the view; any other adornment type is
      // registered without one.
      IssuesAdornmentBase issueAdornment = adornment as IssuesAdornmentBase;
      if (issueAdornment != null)
        issueAdornment.SetTextView(view);
      // The view is set before base registration runs.
      base.OnRegisterAdornmentForView(adornment, view);
    }

    #endregion
    #region Private
    Color _Color;
    CodeIssue _Issue;
    #endregion
  }

  /// <summary>
  /// Used to display a representation of a CodeIssue.
  /// </summary>
  public class ViewIssueViewAdornment : IssuesAdornmentBase, IEditorHintContainer
  {
    #region Public
    /// <summary>
    /// Width in pixels of the painted marker bar.
    /// </summary>
    const double DOUBLE_DefaultMarginSize = 5d;


    #region Public Methods
    public ViewIssueViewAdornment(String feature, IElementFrame binding, Color color, CodeIssue issue)
      : base(feature, binding)
    {
      _Issue = issue;
      _ColorProperty = (ColorProperty)RegisterProperty("FillColor", new ColorProperty(color));
    }
    /// <summary>
    /// Clears _CodeIssueHint only; the hint opened by ShowHint is held in _ViewIssueHint and is
    /// closed by CloseHint.
    /// </summary>
    void CloseCodeIssueHint()
    {
      if (_CodeIssueHint == null)
        return;
      _CodeIssueHint.Close();
      _CodeIssueHint = null;
    }

    /// <summary>
    /// Renders the adornment into the IDrawingSurface
    /// </summary>
    /// <param name="context">IDrawingSurface we should paint into.</param>
    public override void Render(IDrawingSurface context)
    {
      ElementFrameGeometry Geometry = CalculateGeometry();
      // The bar starts one pixel in from the left, is 5 pixels wide and spans the full height of
      // the adornment geometry. For a 3-line frame 48 pixels tall it is the rectangle (1, 0, 5,
      // 48).
      Rect IconRect = new Rect(1, 0, DOUBLE_DefaultMarginSize, Geometry.Size.Height);
      context.DrawRectangle(_ColorProperty, _ColorProperty, IconRect);
    }
    /// <summary>
    /// Called when the mouse enters the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnMouseEnter(EditorMouseEventArgs ea)
    {
      // Subscriber and hint exceptions are logged and swallowed so a failing handler cannot break
      // the editor's mouse processing.
      try
      {
        if (MouseEnter != null)
          MouseEnter(ea);

        // The hint service calls back into ShowHint on this container.
        CodeRush.Hints.ShowEditorHint(this);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }

    /// <summary>
    /// Called when the mouse leaves the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnMouseLeave(EditorMouseEventArgs ea)
    {
      try
      {
        if (MouseLeave != null)
          MouseLeave(ea);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }
    /// <summary>
    /// Called when the mouse moves within the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnMouseMove(EditorMouseEventArgs ea)
    {
      try
      {
        if (MouseMove != null)
          MouseMove(ea);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }
    /// <summary>
    /// Called when the mouse is double-clicked within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnDoubleClick(EditorMouseEventArgs ea)
    {
      try
      {
        if (MouseDoubleClick != null)
          MouseDoubleClick(ea);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }

    /// <summary>
    /// Called when a mouse button is released within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnMouseUp(EditorMouseEventArgs ea)
    {
      try
      {
        if (MouseUp != null)
          MouseUp(ea);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }

    /// <summary>
    /// Called when a mouse button is pressed within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public override void OnMouseDown(EditorMouseEventArgs ea)
    {
      try
      {
        if (MouseDown != null)
          MouseDown(ea);
      }
      catch (Exception e)
      {
        Log.SendException(e);
      }
    }
    #endregion
    #region Public Properties
    /// <summary>
    /// When set to a value other than Window, the view will change the
    /// current cursor to match.
    /// </summary>
    public override Cursor Cursor
    {
      // The hand cursor is always shown over the marker.
      get { return DevExpress.ZenmeRix.Platform.Drawing.Cursor.Hand; }
    }
    /// <summary>
    /// Returns the TextView we are painting into.
    /// </summary>
    public override DevExpress.CodeRush.Core.TextView TextView
    {
      get
      {
        // With several views on one document, the base view may not be the one under the mouse, so
        // the view whose screen bounds contain the cursor is chosen instead.
        TextView textView = base.TextView;
        if (textView != null && textView.TextDocument != null)
        {
          TextView[] textViews = textView.TextDocument.GetTextViews();
          if (textViews != null)
          {
            if (textViews.Length == 1)
            {
              return textView;
            }
            else
            {
              // If no view contains the cursor, the loop ends and the base view is returned.
              foreach (TextView activeView in textViews)
                if (activeView.ScreenBounds.Contains(System.Windows.Forms.Cursor.Position))
                  return activeView;
            }
          }
        }
        return base.TextView;
      }
    }

    #region Events
    /// <summary>
    /// The IAdornment can request the value of the Cursor property via this event.
    /// </summary>
    public event CursorEventHandler CursorGetter;
    /// <summary>
    /// The IAdornment can set the value of the Cursor property via this event.
    /// </summary>
    public event CursorEventHandler CursorSetter;

    /// <summary>
    /// Called when the mouse is double-clicked within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseDoubleClick;
    /// <summary>
    /// Called when a mouse button is pressed within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseDown;
    /// <summary>
    /// Called when the mouse enters the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseEnter;
    /// <summary>
    /// Called when the mouse leaves the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseLeave;
    /// <summary>
    /// Called when the mouse moves within the range defined by the parts
    /// of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseMove;
    /// <summary>
    /// Called when a mouse button is released within the range defined by the
    /// parts of this adornment that are visible in the current view.
    /// </summary>
    /// <param name="ea">MouseEventArgs</param>
    public event EditorMouseEventHandler MouseUp;
    #endregion
    #endregion
    #region IEditorHintContainer Members

    public bool ShowHint()
    {
      // No hint is shown without a view, a document and an issue, and false tells the hint service
      // that nothing was shown.
      if (TextView == null || TextView.TextDocument == null || _Issue == null)
        return false;

      // Each call creates a new hint object; any hint already held in _ViewIssueHint is
      // unsubscribed and closed first.
      if (_ViewIssueHint != null)
      {
        ViewIssueHint oldHint = _ViewIssueHint;
        _ViewIssueHint_Closed(oldHint, EventArgs.Empty);
        oldHint.Close();
      }
      _ViewIssueHint = new ViewIssueHint(TextView, _Issue);

      _ViewIssueHint.ShowHint(TextView, true);
      // The handlers are attached after ShowHint returns.
      _ViewIssueHint.LocationChanged += _ViewIssueHint_LocationChanged;
      _ViewIssueHint.Closed += _ViewIssueHint_Closed;
      _ViewIssueHint.SuppressionHintShow += _ViewIssueHint_SuppressionHintShow;
      _ViewIssueHint.SuppressionHintHide += _ViewIssueHint_SuppressionHintHide;

      return true;
    }
    public void CloseHint()
    {
      if (_ViewIssueHint == null)
        return;

      _ViewIssueHint.Close();
      _ViewIssueHint = null;
    }
    /// <summary>
    /// Detaches all four handlers so the closed hint no longer calls back into this adornment, then
    /// clears the field so HintIsActive becomes false.
    /// </summary>
    void _ViewIssueHint_Closed(object sender, EventArgs e)
    {
      if (_ViewIssueHint != null)
      {
        _ViewIssueHint.LocationChanged -= _ViewIssueHint_LocationChanged;
        _ViewIssueHint.Closed -= _ViewIssueHint_Closed;
        _ViewIssueHint.SuppressionHintShow -= _ViewIssueHint_SuppressionHintShow;
        _ViewIssueHint.SuppressionHintHide -= _ViewIssueHint_SuppressionHintHide;
      }
      _ViewIssueHint = null;
    }

    void _ViewIssueHint_LocationChanged(object sender, EventArgs e)
    {
      if (HintLocationChanged != null)
        HintLocationChanged(sender, EventArgs.Empty);
    }

    /// <summary>
    /// Showing or hiding the suppression hint is reported as a location change so the hint service
    /// can recompute the hint bounds.
    /// </summary>
    void _ViewIssueHint_SuppressionHintHide(object sender, EventArgs e)
    {
      if (HintLocationChanged != null)
        HintLocationChanged(sender, EventArgs.Empty);
    }

    void _ViewIssueHint_SuppressionHintShow(object sender, EventArgs e)
    {
      if (HintLocationChanged != null)
        HintLocationChanged(sender, EventArgs.Empty);
    }

    bool IEditorHintContainer.HasDelayIntervalBeforeClose
    {
      get { return false; }
    }

    /// <summary>
    /// Not used while HasDelayIntervalBeforeClose returns false.
    /// </summary>
    int IEditorHintContainer.DelayIntervalBeforeClose
    {
      get { return 100; }
    }

    bool IEditorHintContainer.ExtendAvailabilityBoundsToCursor
    {
      get { return true; }
    }

    public event EventHandler HintLocationChanged;

    public bool HintIsActive
    {
      get { return _ViewIssueHint != null; }
    }

    public System.Drawing.Rectangle HintBounds
    {
      get
      {
        // Returns Rectangle.Empty when no hint is open.
        if (_ViewIssueHint == null)
          return Rectangle.Empty;

        return _ViewIssueHint.Bounds;
      }
    }

    public object HintTarget
    {
      get
      {
        return _Issue;
      }
    }

    public double HintOpacity
    {
      get
      {
        // Reads 0 and ignores writes unless the hint exists and is active.
        if (_ViewIssueHint != null && _ViewIssueHint.IsActive)
          return _ViewIssueHint.Opacity;

        return 0d;
      }
      set
      {
        if (_ViewIssueHint != null && _ViewIssueHint.IsActive)
          _ViewIssueHint.Opacity = value;
      }
    }

    bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget
    {
      get { return false; }
    }

    System.Drawing.Rectangle IEditorHintContainer.HintTargetBounds
    {
      get { return Rectangle.Empty; }
    }

    /// <summary>
    /// Tracking stays enabled while no hint is open; otherwise the hint's own setting applies.
    /// </summary>
    public bool CursorTrackingEnabled { get { return _ViewIssueHint == null ? true : _ViewIssueHint.CursorTrackingEnabled; } }
    #endregion

    #endregion
    #region Private
    DevExpress.ZenmeRix.Platform.Drawing.ColorProperty _ColorProperty;
    DevExpress.CodeRush.Core.CodeIssue _Issue;
    /// <summary>
    /// Assigned nowhere in this class except when CloseCodeIssueHint sets it to null.
    /// </summary>
    ViewIssueHint _CodeIssueHint;
    ViewIssueHint _ViewIssueHint;
    #endregion
  }
}
