/*
 * Runs one floating code-fix hint window for code issues in the editor, opened from a mouse hover,
 * the caret, a view bar or duplicate-code navigation. Each public show method closes any current
 * hint, checks CanShowCodeFixHint, records the start type and outer-manager flag, then calls the
 * private ShowCodeFixHint. That method finds a screen position, collects the issues at the point
 * or on the line, builds the hint, and shows it at once or after a 500 ms timer for mouse starts.
 * Once shown, the manager registers as an IntelliSense space reservation agent so
 * PositionAndDisplay can push the hint aside, and it moves the hint again when a tip window
 * activates. _Hint, _TextView and _ActiveIssueRange are shared state that CloseHint resets
 * together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Internal;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_CodeIssueUI
{
    internal class CodeFixHintManager : IDXSpaceReservationAgent
    {
        /// <summary>
        /// Gap in pixels kept between the hint and a tip window's edge in GetBestPosition.
        /// </summary>
        private const int INT_VerticalSpace = 1;
        /// <summary>
        /// Created on first access through Instance and dropped by ClearInstance, so later callers
        /// get a fresh manager.
        /// </summary>
        private static CodeFixHintManager _Instance;

        private CodeFixHint _Hint;
        private Point _HintPosition;
        /// <summary>
        /// Set by each public entry point before the private ShowCodeFixHint runs; it decides the
        /// position rule, whether issues come from a point or a whole line, whether showing is
        /// delayed, and how hiding behaves.
        /// </summary>
        private CodeFixHintStartType _HintStartType;
        /// <summary>
        /// When true, HideIfMouseNotInArea leaves the hint alone and HideHint closes at once
        /// instead of using the close timer.
        /// </summary>
        private bool _HasOuterManager;

        /// <summary>
        /// Range of the issue the hint belongs to; ShowCodeFixHint(TextView) compares it to skip
        /// rebuilding, and HideIfMouseNotInArea keeps the hint while the mouse stays inside it.
        /// </summary>
        private SourceRange _ActiveIssueRange = SourceRange.Empty;
        /// <summary>
        /// View the hint was opened for; RegisterAgent does nothing while it is null.
        /// </summary>
        private TextView _TextView;

        private Timer tmrCloseHintTimer;
        private Timer tmrShowHintTimer;

        /// <summary>
        /// Both timers get a 500 ms interval and their Tick handlers here; Clear is the only place
        /// that detaches them and the TipWindowActivated handler.
        /// </summary>
        private CodeFixHintManager()
        {
            tmrCloseHintTimer = new Timer();
            tmrCloseHintTimer.Interval = 500;
            tmrCloseHintTimer.Tick += CloseHintTimer_Tick;

            tmrShowHintTimer = new Timer();
            tmrShowHintTimer.Interval = 500;
            tmrShowHintTimer.Tick += ShowHintTimer_Tick;

            EventNexus.TipWindowActivated += ehTipWindowActivated;
        }
        /// <summary>
        /// Ends the delay used for mouse starts. Conditions are checked again because a menu,
        /// debugger break or IDE deactivation may have happened during the delay. Exceptions are
        /// logged rather than thrown.
        /// </summary>
        private void ShowHintTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires only once per start.
            tmrShowHintTimer.Stop();
            try
            {
                if (CanShowCodeFixHint())
                {
                    _Hint.ShowAt(_HintPosition);
                    RegisterAgent();
                }
                else
                {
                    CloseHint();
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }


        internal static CodeFixHintManager Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new CodeFixHintManager();
                return _Instance;
            }
        }
        /// <summary>
        /// A hint is refused while the refactoring menu is open, while the debugger is in break
        /// mode, or while the IDE is not active.
        /// </summary>
        private bool CanShowCodeFixHint()
        {
            if ((CodeRush.Refactoring != null) && (CodeRush.Refactoring.IsMenuActive))
                return false;
            if (CodeRush.Debugger.InBreakMode)
                return false;
            if (CodeRush.IDE.IsActive == false)
                return false;
            return true;
        }
        /// <summary>
        /// Returns true when a word or token lies at the point. The exact point is tried first. If
        /// those calls throw and the view is not an IGdiTextView, the point is shifted with
        /// OffsetPoint(-1, 0) and the lookups are retried with the point-based overloads. Because
        /// the parameter is ref, the caller keeps the shifted point whether or not that retry
        /// succeeds.
        /// </summary>
        private bool IsTextUnderMouse(ref SourcePoint mousePoint, TextView textView)
        {
            if ((mousePoint.IsEmpty == true) || (textView == null))
                return false;

            // Try to get a point exactly under mouse
            Word word;
            try
            {
                if (textView.GetWordAt(mousePoint.Line, mousePoint.Offset, true, out word) == GetWordResult.Failed)
                    if (textView.GetTokenAt(mousePoint.Line, mousePoint.Offset, false, out word) == GetWordResult.Failed)
                        return false;
                return true;
            }
            catch
            {
                // Some controls do not implement such methods
            }

            // GDI views get no second attempt, so an exception on the exact point means no text.
            if (textView is IGdiTextView)
                return false;

            // Try to get point from left of mouse
            try
            {
                // Written back to the caller's variable before the lookup, so the shifted point
                // remains even when false is returned.
                mousePoint = mousePoint.OffsetPoint(-1, 0);
                if (textView.GetWordAt(mousePoint, out word) == GetWordResult.Failed)
                    if (textView.GetTokenAt(mousePoint, out word) == GetWordResult.Failed)
                        return false;
                return true;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return false;
        }
        /// <summary>
        /// Clears the selected label before hiding and closing the hint. It then raises Invalidated
        /// so the IntelliSense engine drops its reservation, forgets the view and range, and stops
        /// both timers. With no hint open, only the resets and the Invalidated call run.
        /// </summary>
        public void CloseHint()
        {
            if (_Hint != null)
            {
                _Hint.UpdateSelectedLabel(null);
                _Hint.Hide();
                _Hint.Close();
                _Hint = null;
            }
            UnRegisterAgent(this, EventArgs.Empty);
            _TextView = null;
            _ActiveIssueRange = SourceRange.Empty;

            // The timers are null-checked because Clear sets them to null.
            if (tmrCloseHintTimer != null)
                tmrCloseHintTimer.Stop();

            if (tmrShowHintTimer != null)
                tmrShowHintTimer.Stop();
        }
        /// <summary>
        /// ViewBar starts ignore the view and place the hint beside the mouse cursor. For example,
        /// a cursor at (400, 300) gives (411, 316). Mouse starts use the source point under the
        /// mouse. Caret and DupCodeNavButton starts use the caret. Any other start type, or a null
        /// view for the non-ViewBar types, gives Point.Empty.
        /// </summary>
        private Point GetHintPosition(TextView textView, CodeFixHintStartType startType)
        {
            if (startType == CodeFixHintStartType.ViewBar)
            {
                Point result = Cursor.Position;
                result.Offset(11, 16);
                return result;
            }

            if (textView == null)
                return Point.Empty;

            if (startType == CodeFixHintStartType.Mouse)
            {
                SourcePoint pointUnderMouse = textView.GetSourcePointUnderMouse();
                return GetHintPosition(textView, pointUnderMouse);
            }

            if (startType == CodeFixHintStartType.Caret)
            {
                return GetHintPosition(textView, textView.Caret.SourcePoint);
            }

            if (startType == CodeFixHintStartType.DupCodeNavButton)
            {
                return GetHintPosition(textView, textView.Caret.SourcePoint);
            }

            return Point.Empty;
        }
        /// <summary>
        /// Moves the screen point down one line height so the hint sits under the text line. For
        /// example, a point at screen (200, 100) with LineHeight 16 gives (200, 116).
        /// </summary>
        private Point GetHintPosition(TextView textView, SourcePoint point)
        {
            Point result = textView.GetScreenPoint(point);
            result.Offset(0, textView.LineHeight);
            return result;
        }
        private CodeIssue GetFirstIssueAtCaret()
        {
            return CodeRush.Issues.GetFirstIssueAtCaret();
        }
        /// <summary>
        /// Records the view and issue range first, so they stay set even when a later check returns
        /// early. Mouse starts need real text under the mouse. The language is checked at the
        /// issue's start rather than at the mouse.
        /// </summary>
        private void ShowCodeFixHint(CodeIssue activeIssue, TextView textView)
        {
            if (activeIssue == null)
                return;

            _TextView = textView;
            _ActiveIssueRange = activeIssue.Range;

            // Cancels a delayed show left over from an earlier hover before a new hint is built.
            tmrShowHintTimer.Stop();

            Point position;
            SourcePoint pointUnderMouse = SourcePoint.Empty;

            if (_HintStartType == CodeFixHintStartType.Mouse)
            {
                pointUnderMouse = textView.GetSourcePointUnderMouse();
                // Hovering over blank space shows no hint.
                if (!IsTextUnderMouse(ref pointUnderMouse, textView))
                    return;
                position = GetHintPosition(textView, pointUnderMouse);
            }
            else
            {
                position = GetHintPosition(textView, _HintStartType);
            }

            if (!IsLanguageSupported(textView, _ActiveIssueRange.Start))
                return;

            SourcePoint targetPoint = SourcePoint.Empty;
            if (_HintStartType == CodeFixHintStartType.Mouse)
                targetPoint = pointUnderMouse;
            // Non-mouse starts, and a mouse point that is empty or negative, fall back to the
            // issue's start.
            if (targetPoint.IsEmpty || targetPoint.Line < 0 || targetPoint.Offset < 0)
                targetPoint = _ActiveIssueRange.Start;

            List<CodeIssue> issues = null;
            // View-bar hints list every issue on the target line; other starts list only the
            // issues at the exact point.
            if (_HintStartType == CodeFixHintStartType.ViewBar)
                issues = new List<CodeIssue>(CodeRush.Issues.GetIssuesOnLine(targetPoint.Line));
            else
                issues = new List<CodeIssue>(CodeRush.Issues.GetIssuesAtPoint(targetPoint));

            // Makes sure the hint always has at least the issue that triggered it.
            if (issues.Count == 0)
                issues.Add(activeIssue);

            _Hint = new CodeFixHint(issues.ToArray());
            position = GetBestPosition(textView, _Hint, pointUnderMouse, position, _HintStartType);
            _HintPosition = position;

            // Only mouse starts wait for the show timer; other starts show and register at once.
            if (_HintStartType == CodeFixHintStartType.Mouse)
                tmrShowHintTimer.Start();
            else
            {
                _Hint.ShowAt(_HintPosition);
                RegisterAgent();
            }
        }
        /// <summary>
        /// DupCodeNavButton starts always go above the code: the position was one line below the
        /// caret, so moving up by one line height and the hint height puts the hint's bottom at the
        /// line's top. For example, y 316 with LineHeight 16 and hint height 80 becomes 220. Other
        /// starts change only when an active tip window's rectangle overlaps the hint at the
        /// candidate position.
        /// </summary>
        private Point GetBestPosition(TextView textView, CodeFixHint hint, SourcePoint pointUnderMouse, Point position, CodeFixHintStartType startType)
        {
            if ((textView == null) || (hint == null))
                return position;

            if (startType == CodeFixHintStartType.DupCodeNavButton)
            {
                position.Offset(0, -textView.LineHeight);
                position.Offset(0, -hint.Height);

                return position;
            }

            if (CodeRush.Windows.IsTipWindowActive == false)
                return position;

            DevExpress.ZenmeRix.Platform.Drawing.Rect activeRect = CodeRush.Windows.ActiveTipWindowRect;
            if (activeRect.IsEmpty)
                return position;

            Rectangle tipWindowRect = activeRect.ConvertTo<Rectangle>();
            // For GDI views, the tip window location is passed through GetScreenPoint before the
            // overlap test.
            if (textView is IGdiTextView)
                tipWindowRect.Location = textView.GetScreenPoint(tipWindowRect.Location);

            // Keeps the hint's current size but tests it at the candidate position.
            Rectangle hintBounds = hint.Bounds;
            if (hintBounds.Location != position)
                hintBounds.Location = position;

            if (tipWindowRect.IntersectsWith(hintBounds) == false)
                return position;

            // From here the hint aligns with the tip window's left edge. ViewBar starts go
            // directly below the tip window. Mouse and Caret starts are measured from their source
            // point's screen position.
            int x = tipWindowRect.X;
            if (startType == CodeFixHintStartType.Mouse)
            {
                if (pointUnderMouse.IsEmpty)
                    pointUnderMouse = textView.GetSourcePointUnderMouse();
                position = textView.GetScreenPoint(pointUnderMouse);
            }
            else if (startType == CodeFixHintStartType.Caret)
                position = textView.GetScreenPoint(textView.Caret.SourcePoint);
            else
                return new Point(x, tipWindowRect.Bottom + INT_VerticalSpace);


            // Only a hint not yet shown may go above the code. For example, a point at y 300 and
            // hint height 80 give 300 - 80 - 1 = 219. A result of 0 or less falls through to
            // placing the hint below the tip window.
            if (hint.Visible == false)
            {
                int y = position.Y - hintBounds.Height - INT_VerticalSpace;
                if (y > 0)
                    return new Point(x, y);
            }
            return new Point(x, tipWindowRect.Bottom + INT_VerticalSpace);
        }
        /// <summary>
        /// Looks up the node at the point in the view's file, takes its language ID, and asks the
        /// issues service about it. A null view, empty point, missing node or empty ID gives false.
        /// </summary>
        private bool IsLanguageSupported(TextView textView, SourcePoint point)
        {
            if (textView == null || point == SourcePoint.Empty)
                return false;
            LanguageElement languageElement = textView.FileNode.GetNodeAt(point);
            if (languageElement == null)
                return false;
            string languageId = CodeRush.Language.GetLanguageID(languageElement);
            if (String.IsNullOrEmpty(languageId))
                return false;

            return CodeRush.Issues.IsLanguageSupported(languageId);
        }
        /// <summary>
        /// Delayed hide for view-bar hints; the hint itself decides, through HideIfMouseNotInArea,
        /// whether the mouse has left its area.
        /// </summary>
        private void CloseHintTimer_Tick(object sender, EventArgs e)
        {
            tmrCloseHintTimer.Stop();
            if (_Hint != null)
                _Hint.HideIfMouseNotInArea();
        }

        /// <summary>
        /// View-bar hints without an outer manager get a 500 ms grace period so the mouse can
        /// travel from the bar to the hint; every other case closes at once.
        /// </summary>
        internal void HideHint()
        {
            if ((tmrCloseHintTimer != null) && (_HintStartType == CodeFixHintStartType.ViewBar) && (_HasOuterManager == false))
            {
                tmrCloseHintTimer.Start();
                return;
            }

            CloseHint();
        }
        /// <summary>
        /// Order of checks: with no hint, only the range is cleared; an outer manager keeps full
        /// control; visible caret hints stay; visible view-bar hints go through HideHint. Otherwise
        /// the hint stays while the mouse is over text inside the active issue range.
        /// </summary>
        internal void HideIfMouseNotInArea(TextView textView)
        {
            if (_Hint == null)
            {
                _ActiveIssueRange = SourceRange.Empty;
                return;
            }

            if (_HasOuterManager == true)
                return;

            if (_HintStartType == CodeFixHintStartType.Caret && HintIsVisible == true)
                return;

            if (_HintStartType == CodeFixHintStartType.ViewBar && HintIsVisible == true)
            {
                HideHint();
                return;
            }

            if (textView != null)
            {

                SourcePoint pointUnderMouse = textView.GetSourcePointUnderMouse();
                if (IsTextUnderMouse(ref pointUnderMouse, textView) && _ActiveIssueRange.Contains(pointUnderMouse) == true)
                    return;
                // A mouse-start hint exists before its timer shows it, so the pending show is
                // cancelled before the hint is asked to hide.
                tmrShowHintTimer.Stop();
                _Hint.HideIfMouseNotInArea();
            }
            else
            {
                tmrShowHintTimer.Stop();
                _Hint.HideIfMouseNotInArea();
            }
        }
        /// <summary>
        /// Hover entry point using the view's active issue. If a visible hint already covers the
        /// same issue range, it is kept, so repeated mouse moves don't rebuild it.
        /// </summary>
        internal void ShowCodeFixHint(TextView textView)
        {
            if (textView == null || textView.ActiveIssue == null)
            {
                _ActiveIssueRange = SourceRange.Empty;
                return;
            }
            CodeIssue activeIssue = textView.ActiveIssue;
            if (_Hint != null && _Hint.Visible == true && _ActiveIssueRange == activeIssue.Range)
                return;

            CloseHint();
            if (CanShowCodeFixHint() == false)
                return;

            _HasOuterManager = false;
            _HintStartType = CodeFixHintStartType.Mouse;
            ShowCodeFixHint(activeIssue, textView);
        }
        /// <summary>
        /// Always rebuilds. The flag passed in decides whether HideHint and HideIfMouseNotInArea
        /// manage this hint later.
        /// </summary>
        internal void ShowCodeFixHintViewBar(CodeIssue activeIssue, TextView textView, bool hasOuterManager)
        {
            CloseHint();
            if (CanShowCodeFixHint() == false)
                return;

            _HasOuterManager = hasOuterManager;
            _HintStartType = CodeFixHintStartType.ViewBar;
            ShowCodeFixHint(activeIssue, textView);
        }
        internal void ShowCodeFixHintAtSourcePoint(SourcePoint targetPoint, CodeIssue issue)
        {
            ShowCodeFixHintAtSourcePoint(targetPoint, issue, CodeFixHintStartType.Caret);
        }
        /// <summary>
        /// Navigates within the active file to the issue's start, keeps the hint below the code,
        /// and moves the mouse onto the next- or previous-issue button.
        /// </summary>
        public void NavigateToIssue(CodeIssue nextIssue)
        {
            if (nextIssue == null)
                return;

            SourceFile activeFile = CodeRush.Source.ActiveSourceFile;
            if (activeFile == null)
                return;

            SourcePoint targetPoint = nextIssue.Range.Start;
            NavigateToIssue(activeFile.Name, targetPoint, nextIssue, true, false);
        }
        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, bool setMouseCursorPos, bool moveHintAboveTheCode)
        {
            NavigateToIssue(targetFilePath, targetPoint, null, setMouseCursorPos, moveHintAboveTheCode);
        }
        /// <summary>
        /// Maps the bool to a cursor target: true aims at the issue navigation button, false leaves
        /// the mouse where it is.
        /// </summary>
        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool setMouseCursorPos, bool moveHintAboveTheCode)
        {
            TargetButtonMouseCursorPosition p;
            if (setMouseCursorPos)
                p = TargetButtonMouseCursorPosition.NextIssueButton;
            else
                p = TargetButtonMouseCursorPosition.None;
            NavigateToIssue(targetFilePath, targetPoint, issue, moveHintAboveTheCode, p);
        }
        /// <summary>
        /// Activates the target file if it isn't the active document, moves the caret, and gives up
        /// when no issues lie at the point. The hint is then rebuilt as a DupCodeNavButton start,
        /// placed by SetHintLocation, and the mouse is moved onto the requested button.
        /// </summary>
        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool moveHintAboveTheCode, TargetButtonMouseCursorPosition mouseCursorPosition)
        {
            if (string.IsNullOrEmpty(targetFilePath))
                return;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;

            SourceFile file = document.FileNode as SourceFile;
            if (file == null)
                return;

            if (file.Name != targetFilePath)
                CodeRush.File.Activate(targetFilePath);

            // Read after the possible file activation so it refers to the target file's view.
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return;

            textView.Caret.MoveTo(targetPoint);

            IEnumerable<CodeIssue> issues = CodeRush.Issues.GetIssuesAtPoint(targetPoint);
            if (issues == null)
                return;

            List<CodeIssue> list = new List<CodeIssue>(issues);

            if (list == null || list.Count == 0)
                return;

            if (issue == null)
                issue = list[0];

            // An issue whose message is exactly "Duplicate code" takes priority over the given or
            // first issue for both the visible range and the rebuilt hint.
            CodeIssue dupCodeIssue = list.Find(delegate(CodeIssue ci)
                                               {
                                                   return ci != null &&
                                                       ci.Message == "Duplicate code";
                                               });
            if (dupCodeIssue == null)
                dupCodeIssue = issue;

            textView.MakeVisible(targetPoint);
            textView.ShowText(dupCodeIssue.Range);

            CodeFixHint activeHint = Instance.Hint;
            // Read before the reload because RealoadCodeFixHint closes and replaces the hint; with
            // no hint, Forward is used.
            NavigateDirection oldNavDirection = activeHint != null ? activeHint.NavigateDirection : NavigateDirection.Forward;

            RealoadCodeFixHint(dupCodeIssue, targetPoint);

            activeHint = Instance.Hint;

            // Overrides the position ShowCodeFixHint chose, using the moveHintAboveTheCode choice.
            SetHintLocation(activeHint, textView, targetPoint, moveHintAboveTheCode);

            if (activeHint != null)
                activeHint.RepositionControls();

            switch (mouseCursorPosition)
            {
                case TargetButtonMouseCursorPosition.NextIssueButton:
                {
                    SetMouseCursorAtNextIssueLocation(activeHint, oldNavDirection);
                    break;
                }
                case TargetButtonMouseCursorPosition.NextDupCodeButton:
                {
                    SetMouseCursorAtNextDupCodeButtonLocation(activeHint, DuplicateCodeNavButtonType.Next);
                    break;
                }
                case TargetButtonMouseCursorPosition.PrevDupCodeButton:
                {
                    SetMouseCursorAtNextDupCodeButtonLocation(activeHint, DuplicateCodeNavButtonType.Previous);
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the first child DuplicateCodeNavButton of the requested type and centres the
        /// cursor on it. For example, a hint at (500, 200) with a button at Left 40, Top 10, size
        /// 20x16 gives (550, 218).
        /// </summary>
        private void SetMouseCursorAtNextDupCodeButtonLocation(CodeFixHint activeHint, DuplicateCodeNavButtonType buttonType)
        {
            if (activeHint == null)
                return;

            DuplicateCodeNavButton targetButton = null;
            foreach (System.Windows.Forms.Control control in activeHint.Controls)
            {
                DuplicateCodeNavButton dupCodeNavButton = control as DuplicateCodeNavButton;
                if (dupCodeNavButton != null)
                {
                    if (dupCodeNavButton.ButtonType == buttonType)
                    {
                        targetButton = dupCodeNavButton;
                        break;
                    }
                }
            }

            if (targetButton == null)
                return;

            int targetX = activeHint.Left + targetButton.Left + targetButton.Width / 2;
            int targetY = activeHint.Top + targetButton.Top + targetButton.Height / 2;
            Cursor.Position = new Point(targetX, targetY);
        }
        /// <summary>
        /// For Backward the X comes from the previous-issue button's Left, otherwise from the
        /// next-issue button. The centring and the Y always use the next-issue button's Width, Top
        /// and Height.
        /// </summary>
        private void SetMouseCursorAtNextIssueLocation(CodeFixHint activeHint, NavigateDirection navDirection)
        {
            if (activeHint == null)
                return;

            SimpleButton nextIssueButton = activeHint.ButtonNextIssue;
            SimpleButton prevIssueButton = activeHint.ButtonPrevIssue;

            if (nextIssueButton == null || prevIssueButton == null)
                return;

            int targetX = navDirection == NavigateDirection.Backward ? prevIssueButton.Left : nextIssueButton.Left;
            Cursor.Position = new Point(activeHint.Left + targetX + nextIssueButton.Width / 2, activeHint.Top + nextIssueButton.Top + nextIssueButton.Height / 2);
        }
        /// <summary>
        /// Above the code, the hint's top is the point's screen y minus the hint height; below, it
        /// is that y plus one line height plus 3. The result is clamped at the screen top, so y 40
        /// with a hint height of 80 gives 0 rather than -40.
        /// </summary>
        private void SetHintLocation(CodeFixHint activeHint, TextView activeView, SourcePoint targetPoint, bool moveHintAboveTheCode)
        {
            if (activeHint == null)
                return;

            Point newL = activeView.GetScreenPoint(targetPoint);
            if (moveHintAboveTheCode)
                newL.Offset(0, -activeHint.Height);
            else
                newL.Offset(0, activeView.LineHeight + 3);

            if (newL.Y < 0)
                newL.Y = 0;

            activeHint.Location = newL;
        }
        /// <summary>
        /// Closes both this hint and CodeRush's editor hint before showing a new one as a
        /// DupCodeNavButton start.
        /// </summary>
        private void RealoadCodeFixHint(CodeIssue targetIssue, SourcePoint targetPoint)
        {
            CloseHint();

            CodeRush.Hints.CloseEditorHint();
            ShowCodeFixHintAtSourcePoint(targetPoint, targetIssue, CodeFixHintStartType.DupCodeNavButton);
        }

        /// <summary>
        /// Shared by caret and navigation starts; the hint is always built against the currently
        /// active text view.
        /// </summary>
        internal void ShowCodeFixHintAtSourcePoint(SourcePoint targetPoint, CodeIssue issue, CodeFixHintStartType startType)
        {
            CodeIssue activeIssue = issue;
            if (activeIssue == null)
                return;

            CloseHint();
            if (CanShowCodeFixHint() == false)
                return;

            _HasOuterManager = false;
            _HintStartType = startType;
            ShowCodeFixHint(activeIssue, CodeRush.TextViews.Active);
        }
        internal void ShowCodeFixHintAtCaret(TextView textView)
        {
            ShowCodeFixHintAtCaret(null, textView);
        }
        /// <summary>
        /// With no issue given, the first issue at the caret is used; with none there, nothing
        /// changes.
        /// </summary>
        internal void ShowCodeFixHintAtCaret(CodeIssue activeIssue, TextView textView)
        {
            if (activeIssue == null)
                activeIssue = GetFirstIssueAtCaret();
            if (activeIssue == null)
                return;

            CloseHint();
            if (CanShowCodeFixHint() == false)
                return;

            _HasOuterManager = false;
            _HintStartType = CodeFixHintStartType.Caret;
            ShowCodeFixHint(activeIssue, textView);
        }

        /// <summary>
        /// Closes the hint, then detaches and drops both timers and the tip-window handler, so the
        /// instance should not be used afterwards.
        /// </summary>
        private void Clear()
        {
            CloseHint();

            if (tmrCloseHintTimer != null)
            {
                tmrCloseHintTimer.Tick -= CloseHintTimer_Tick;
                tmrCloseHintTimer = null;
            }

            if (tmrShowHintTimer != null)
            {
                tmrShowHintTimer.Tick -= ShowHintTimer_Tick;
                tmrShowHintTimer = null;
            }

            EventNexus.TipWindowActivated -= ehTipWindowActivated;
        }
        /// <summary>
        /// Pairs with Instance: after this, the next access builds a new manager with new timers.
        /// </summary>
        internal static void ClearInstance()
        {
            if (_Instance == null)
                return;
            _Instance.Clear();
            _Instance = null;
        }

        /// <summary>
        /// Raises Invalidated, which tells the IntelliSense engine to drop this agent's reserved
        /// space.
        /// </summary>
        private void UnRegisterAgent(object sender, EventArgs e)
        {
            if (Invalidated != null)
                Invalidated(sender, e);
        }

        /// <summary>
        /// Called only after the hint is shown. The engine may then call PositionAndDisplay to move
        /// the hint out of a reserved area.
        /// </summary>
        private void RegisterAgent()
        {
            if (_TextView == null)
                return;

            IIntellisenseEngine intellisenseEngine = CodeRush.Windows.IntellisenseEngine;
            if (intellisenseEngine != null)
            {
                intellisenseEngine.RegisterSpaceRaservationAgent(_TextView, this);
            }
        }

        /// <summary>
        /// IsEmpty alone is not enough; width and height must also be positive for the overlap
        /// test.
        /// </summary>
        private bool IsValidRectangle(Rectangle reserved)
        {
            return !reserved.IsEmpty && reserved.Width > 0 && reserved.Height > 0;
        }
        
        /// <summary>
        /// When a tip window activates over a visible hint, the position is recomputed from the
        /// hint's current location. The empty mouse point makes GetBestPosition read the point
        /// under the mouse itself.
        /// </summary>
        private void ehTipWindowActivated()
        {
            if (_Hint == null || _Hint.Visible == false)
                return;
            if (_TextView == null || _ActiveIssueRange == null)
                return;
            Point location = GetBestPosition(_TextView, _Hint, SourcePoint.Empty, _Hint.Location, _HintStartType);
            if (location != _Hint.Location)
                _Hint.Location = location;
            return;

        }

        #region Public Properties
        
        internal bool HintIsVisible
        {
            get { return _Hint != null && _Hint.Visible; }
        }
        internal CodeFixHint Hint
        {
            get { return _Hint; }
        }
        internal Rectangle Bounds
        {
            get
            {
                if (HintIsVisible == false)
                    return Rectangle.Empty;
                return _Hint.Bounds;
            }
        }
        /// <summary>
        /// Reads 0 and ignores writes while no hint is visible.
        /// </summary>
        internal double Opacity
        {
            get
            {
                if (HintIsVisible == false)
                    return 0;
                return _Hint.Opacity;
            }
            set
            {
                if (HintIsVisible == false)
                    return;
                _Hint.Opacity = value;
            }
        }
        internal TextView InitialTextView
        {
            get { return _TextView; }
        }

        #endregion

        #region IDXSpaceReservationAgent implementation
        /// <summary>
        /// Fixed answers for the space-reservation agent: never focused, always counted as under
        /// the mouse.
        /// </summary>
        public bool HasFocus
        {
            get { return false; }
        }
        public void Hide()
        {
            
        }
        /// <summary>
        /// Raised by CloseHint through UnRegisterAgent.
        /// </summary>
        public event EventHandler Invalidated;
        public bool IsMouseOver
        {
            get { return true; }
        }
        /// <summary>
        /// If the reserved rectangle overlaps the hint, the hint moves to start one pixel right of
        /// it, keeping its top. A cursor inside the hint moves with it. For example, hint Left 300,
        /// reserved Right 450 and cursor X 320 give hint X 451 and cursor X 471. Returns the hint
        /// bounds, an empty rectangle when hidden, or null after a logged exception.
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Rect? PositionAndDisplay(DevExpress.ZenmeRix.Platform.Drawing.Rect reservedRect)
        {
            try
            {
                if (HintIsVisible == false)
                    return DevExpress.ZenmeRix.Platform.Drawing.Rect.Empty;

                Rectangle reserved = reservedRect.ConvertTo<Rectangle>();

                Rectangle hintBounds = _Hint.Bounds;

                if (IsValidRectangle(reserved) && reserved.IntersectsWith(hintBounds))
                {
                    int x = reserved.Right + 1;

                    if (hintBounds.Contains(Cursor.Position))
                    {
                        int relX = Cursor.Position.X - hintBounds.Left;
                        relX = x + relX;

                        Cursor.Position = new Point(relX, Cursor.Position.Y);
                        _Hint.Location = new Point(x, _Hint.Top);
                    }
                    else
                    {
                        _Hint.Location = new Point(x, _Hint.Top);
                    }
                }

                return DevExpress.ZenmeRix.Platform.Drawing.Rect.ConvertFrom(_Hint.Bounds);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return null;
        }
        #endregion
    }
}
