using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;




namespace BelvaVo
{
  /// <summary>This class comprised of two user interface elements -- a status bar
  /// and a hint display. It also positions this status bar and hint display so
  /// that they highlight the active position in the editor and do not collide.</summary>
  public class IntellassistUI
  {
    public IntellassistUI()
    {
    }

    #region Properties

    /// <summary>Flag indicating if the hint window exists.</summary>
    private bool HintExists { get { return (_Hint != null); } }
    /// <summary>The height of the entire intellassist UI area.</summary>
    public int Height
    {
      get
      {
        int height = 0;
        if (StatusBarExists)
          height += _StatusBar.Height;
        if (HintExists)
          height += _Hint.Height;
        return height;
      }
    }
    /// <summary>Flag indicating if the status bar window exists.</summary>
    private bool StatusBarExists { get { return (_StatusBar != null); } }

    #endregion

    #region Variables

    /// <summary>Flag indicating if the hint window needs to be displayed.</summary>
    bool _NeedToShowHint;
    /// <summary>Flag indicating if the status bar window needs to be displayed.</summary>
    bool _NeedToShowStatusBar;
    /// <summary>The hint window.</summary>
    private IntellassistHintWindow _Hint;
    /// <summary>The status bar window.</summary>
    private IntellassistStatusBar _StatusBar;

    #endregion

    #region Private Methods

    /// <summary>Closes the hint window if it exists.</summary>
    private void HideHint()
    {
      if (!HintExists)
        return;
      _Hint.Close();
      _Hint = null;
    }
    /// <summary>Closes the status bar window if it exists.</summary>
    private void HideStatusBar()
    {
      if (!StatusBarExists)
        return;
      _StatusBar.Close();
      _StatusBar = null;
    }
    /// <summary>Detects an overlap between the two specified ranges.</summary>
    /// <param name="start1">Start of the first range.</param>
    /// <param name="stop1">Stop of the first range.</param>
    /// <param name="start2">Start of the second range.</param>
    /// <param name="stop2">Stop of the second range.</param>
    private bool RangesOverlap(int start1, int stop1, int start2, int stop2)
    {
      // This is an inclusive overlap test, so ranges that only touch at an end count as
      // overlapping. The third clause covers the first range fully containing the second.
      return ((start1 >= start2 && start1 <= stop2) ||
        (stop1 >= start2 && stop1 <= stop2) ||
        (start1 < start2 && stop1 > stop2));
    }
    /// <summary>Show the hint display using the specified collection of
    /// intellassist suggestions. If no suggestions are available, the hint is
    /// hidden. Otherwise, the suggestion's message is displayed along with an
    /// icon specified by the suggestion.</summary>
    /// <param name="suggestions">The collection of intellassist suggestions
    /// to use in formatting the display.</param>
    private void ShowHint(IntellassistSuggestions suggestions)
    {
      if (suggestions == null)
        throw new ArgumentNullException("suggestions");
      // A status bar of one bar says nothing, but a single suggestion can still have a hint; this
      // is why the hint threshold is 0 here and the status bar threshold below is 1.
      if (suggestions.Count <= 0)
      {
        HideHint();
        return;
      }
      // Current is null when the index is out of range, for example after a failed SetSuggestion.
      IntellassistSuggestion currSug = suggestions.Current;
      if (currSug == null || currSug.Hint == "" || currSug.Hint == null)
      {
        HideHint();
        return;
      }
      if (!HintExists)
        _Hint = new IntellassistHintWindow();
      _Hint.Text = currSug.Hint;
      _Hint.ImageIndex = currSug.ImageIndex;
      // Show only prepares the windows. They are placed and made visible later by Paint through
      // Reposition(true).
      _NeedToShowHint = true;
    }
    /// <summary>Shows the status bar window using the specified collection of
    /// intellassist suggestions to determine how many bars are displayed.</summary>
    private void ShowStatusBar(IntellassistSuggestions suggestions)
    {
      if (suggestions == null)
        throw new ArgumentNullException("suggestions");
      if (suggestions.Count <= 1)
      {
        HideStatusBar();
        return;
      }
      if (!StatusBarExists)
        _StatusBar = new IntellassistStatusBar();
      _StatusBar.Update(suggestions);
      _NeedToShowStatusBar = true;
    }

    #endregion

    #region Public Methods

    public void Paint()
    {
      if (!_NeedToShowStatusBar && !_NeedToShowHint)
        return;
      // Each flag is paired with the window existing, because Hide and Update can close a window
      // after its flag was set.
      bool doReposition = ((_NeedToShowStatusBar && StatusBarExists) ||
        (_NeedToShowHint && HintExists));
      if (doReposition)
        Reposition(true);
    }
    /// <summary>Closes the status bar and hint windows if they exist.</summary>
    public void Hide()
    {
      HideStatusBar();
      HideHint();
    }
    /// <summary>Calculates the positioning of the status bar and hint display
    /// making sure that they do not overlap and do not hinder the view of the
    /// selected area of code.</summary>
    public void Reposition(bool showFirstTime)
    {
      bool doStatusBar = StatusBarExists;
      // On the first showing, only windows still waiting to be shown are handled. On later calls,
      // every existing window is moved.
      if (showFirstTime)
        doStatusBar = doStatusBar && _NeedToShowStatusBar;
      bool doHint = HintExists;
      if (showFirstTime)
        doHint = doHint && _NeedToShowHint;
      if (!doStatusBar && !doHint)
        return;
      TextView activeView = CodeRush.TextViews.Active;
      if (activeView == null)
        return;
      Point temp = activeView.GetPoint(activeView.Caret.SourcePoint);
      // With no tip window active, the tip range collapses to one point just above the strip's
      // top, so the overlap test never moves the strip.
      int top = temp.Y + activeView.LineHeight + 1;
      int tipStart = top - 1;
      int tipStop = top - 1;
      if (CodeRush.Windows.IsTipWindowActive)
      {
        DevExpress.ZenmeRix.Platform.Drawing.Rect tipRect = CodeRush.Windows.ActiveTipWindowRect;
        if (!tipRect.IsEmpty)
        {
          tipStart = (int)tipRect.Y;
          tipStop = tipStart + (int)tipRect.Height;
        }
      }
      if (doStatusBar)
      {
        _NeedToShowStatusBar = false;
        int height2 = _StatusBar.Height;
        int height1 = top + height2;
        // If the strip would collide with the editor's tooltip, it is pushed to the tooltip's
        // bottom edge.
        if (RangesOverlap(top, height1, tipStart, tipStop))
          top = tipStop;
        _StatusBar.PositionInTextView(activeView, new Point(temp.X, top));
        if (showFirstTime)
          _StatusBar.Show();
        // The hint is stacked directly below the status bar, and it is checked against the tooltip
        // again from that new top.
        top += _StatusBar.Height;
      }
      if (doHint)
      {
        _NeedToShowHint = false;
        int height1 = top + _Hint.Height;
        if (RangesOverlap(top, height1, tipStart, tipStop))
          top = tipStop;
        if (showFirstTime)
        {
          _Hint.Update(false);
          _Hint.PositionInTextView(activeView, new Point(temp.X, top));
          _Hint.Show();
        }
        else
          _Hint.PositionInTextView(activeView, new Point(temp.X, top));
      }
    }
    /// <summary>Displays the status bar and hint windows.</summary>
    /// <param name="suggestions">The collection of intellassist suggestions
    /// to use when generating the displays.</param>
    public void Show(IntellassistSuggestions suggestions)
    {
      ShowStatusBar(suggestions);
      ShowHint(suggestions);
    }
    /// <summary>Updates the status bar and hint windows using the new
    /// collection of intellassist suggestions.</summary>
    /// <param name="suggestions">The collection of intellassist suggestions
    /// to use in updating the display.</param>
    public void Update(IntellassistSuggestions suggestions)
    {
      if (suggestions == null)
        throw new ArgumentNullException("suggestions");
      // Update reapplies the same thresholds as Show. ShowStatusBar already updates the bar, so
      // the extra Update below runs twice when the bar exists.
      if (suggestions.Count > 1)
        ShowStatusBar(suggestions);
      else
        HideStatusBar();
      if (StatusBarExists)
        _StatusBar.Update(suggestions);
      if (suggestions.Count > 0)
        ShowHint(suggestions);
      else
        HideHint();
      if (HintExists)
        _Hint.Update(suggestions.Current, true);
    }

    #endregion
  }
}
