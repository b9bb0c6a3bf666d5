/*
 * Shows one fix for a code issue as a link inside a DocumentBarIssueContainer. The fix is a
 * ContentProvider, optionally narrowed to a chosen SubMenuItem. Hovering shows the provider's
 * preview and leaving hides it. Clicking hides the zoom window, applies the fix, removes the issue
 * and scrolls the issue range into view. With no provider, or a provider that needs a submenu
 * choice while none is given, the label is grey, keeps the arrow cursor and has no underline. The
 * SmartTagContext is requested from the parent for the issue range on each use.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Diagnostics.Internal;
using DevExpress.CodeRush.Win32;
using Constants = DevExpress.CodeRush.Win32.Constants;

namespace CR_CodeIssueUI {
    internal class FixLinkLabel : LinkLabel {
        const string STR_NoFixesAvailable = "(no fixes available)";

        readonly Color Color_LinkInactive = Color.FromArgb(131, 133, 235);
        readonly Color Color_LinkActive = Color.FromArgb(55, 55, 241);
        readonly Color Color_NoFixes = Color.FromArgb(136, 136, 132);

        const string FontName = "Arial";
        const float FontSize = 9.0f;

        private DocumentBarIssueContainer _ParentControl;
        private ContentProvider _FixProvider;
        private SubMenuItem _SubMenuItem;

        private CodeIssue _Issue;
        /// <summary>
        /// Kept apart from _Issue because ApplyFix clears _Issue, while ChangeViewPosition and
        /// SmartTagContext still need the range afterwards.
        /// </summary>
        private SourceRange _IssueRange;
        private bool _HasMousePointer;
        /// <summary>
        /// Read from the provider once at construction; false when there is no provider.
        /// </summary>
        private bool _RequiresSubMenuChoice;

        #region Ctor
        public FixLinkLabel(DocumentBarIssueContainer parent, ContentProvider fixProvider, CodeIssue issue) : this(parent, fixProvider, null, issue) { }

        public FixLinkLabel(DocumentBarIssueContainer parent, ContentProvider fixProvider, SubMenuItem subMenuItem, CodeIssue issue) {
            _Issue = issue;
            _IssueRange = issue.Range;
            _FixProvider = fixProvider;
            _RequiresSubMenuChoice = fixProvider != null ? fixProvider.RequiresSubMenuChoice : false;
            _SubMenuItem = subMenuItem;
            _ParentControl = parent;
            this.AutoSize = true;
            this.Font = new Font(FontName, 9.2f);
            SetFixLinkText(fixProvider);
            SetLinkColor();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The submenu item is selected and the view activated before Execute, so the provider runs
        /// against the intended choice and view. The issue is then removed from CodeRush's list.
        /// ChangeViewPosition runs even when there is no provider.
        /// </summary>
        private void ApplyFix() {
            DocumentBarZoomWindow.ShouldRestoreViewPosition = false;
            if (_FixProvider != null) {
                SetSubMenuItem(_FixProvider);
                this.ActivateViewIfNeeded(this.SmartTagContext.TextView);
                _FixProvider.Execute(this.SmartTagContext);
                CodeRush.Issues.RemoveCodeIssue(_Issue);
                _Issue = null;
            }
            ChangeViewPosition();
        }

        private void ActivateViewIfNeeded(TextView textView) {
            if (textView == null || textView.IsActive)
                return;
            textView.Activate();
        }

        /// <summary>
        /// Text priority: the no-fix notice, then the submenu caption, then the provider's display
        /// name.
        /// </summary>
        private void SetFixLinkText(ContentProvider fixProvider) {
            if (fixProvider == null) {
                Text = STR_NoFixesAvailable;
                return;
            }
            if (_SubMenuItem != null)
                Text = _SubMenuItem.Caption;
            else
                Text = fixProvider.DisplayName;
        }
        private void HidePreview() {
            if (_FixProvider != null)
                _FixProvider.HideContentPreview(Rectangle.Empty, this.SmartTagContext);
        }
        /// <summary>
        /// Grey whenever the fix can't run as given; otherwise the hover state picks the active or
        /// inactive blue. OnPaint applies the same rule.
        /// </summary>
        private void SetLinkColor() {
            if (_FixProvider == null || (_RequiresSubMenuChoice && _SubMenuItem == null))
                this.LinkColor = Color_NoFixes;
            else
                if (_HasMousePointer)
                    this.LinkColor = Color_LinkActive;
                else
                    this.LinkColor = Color_LinkInactive;
        }
        /// <summary>
        /// An explicit submenu item wins. Otherwise the text under the issue range in the active
        /// document becomes both arguments of a new SubMenuItem; empty text selects nothing.
        /// </summary>
        private void SetSubMenuItem(ContentProvider provider) {
            if (provider == null)
                return;
            if (_SubMenuItem != null)
                provider.SetSelectedSubMenuItem(_SubMenuItem);
            else {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                if (document != null) {
                    string itemText = document.GetText(_IssueRange);
                    if (!string.IsNullOrEmpty(itemText))
                        provider.SetSelectedSubMenuItem(new SubMenuItem(itemText, itemText));
                }
            }
        }
        private void ShowPreview() {
            if (_FixProvider != null) {
                this.SetSubMenuItem(_FixProvider);
                _FixProvider.ShowContentPreview(Rectangle.Empty, this.SmartTagContext);
                this.ChangeCodePreviewWindowsZOrderIfOverlap();
            }
        }
        /// <summary>
        /// The chain is label, then its container, then the zoom window. When the code preview
        /// overlaps that zoom window, the zoom window is made topmost without moving, resizing or
        /// activating it.
        /// </summary>
        private void ChangeCodePreviewWindowsZOrderIfOverlap() {
            DocumentBarIssueContainer container = this.Parent as DocumentBarIssueContainer;
            if (container != null) {
                DocumentBarZoomWindow zoomWindow = container.Parent as DocumentBarZoomWindow;
                if (zoomWindow != null && CodePreviewWindowManager.IntersectsWith(zoomWindow.Bounds))
                    NativeMethods.SetWindowPos((HWND)zoomWindow.Handle, Constants.HWND_TOPMOST, 0, 0, 0, 0, WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOMOVE | WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW);
            }
        }
        /// <summary>
        /// Scrolls only when either end of the range is off-screen and the range's end line is
        /// still below the view's line count, so a range past the last line is left alone.
        /// </summary>
        private void ChangeViewPosition() {
            TextView textView = null;
            if (this.SmartTagContext != null)
                textView = this.SmartTagContext.TextView;
            if (textView == null)
                return;
            SourceRange issueRange = this._IssueRange;
            if (!textView.LineOffsetIsVisible(issueRange.Start) || !textView.LineOffsetIsVisible(issueRange.End)) {
                if (textView.Lines.Count > issueRange.End.Line) {
                    textView.MakeVisible(issueRange);
                    textView.CenterLine(issueRange.Start.Line);
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Asked from the parent on every access, so it reflects the current state for this range.
        /// </summary>
        private SmartTagContext SmartTagContext {
            get { return this._ParentControl.GetSmartTagContext(_IssueRange); }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Underlined only when there is a provider that needs no submenu choice; a label with a
        /// chosen item for such a provider is blue but not underlined. When hovered, a second line
        /// is drawn 2px below the first.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics graphics = e.Graphics;
            Color color;
            if (_FixProvider != null && (!_RequiresSubMenuChoice || _SubMenuItem != null)) {
                if (!_HasMousePointer)
                    color = Color_LinkInactive;
                else
                    color = Color_LinkActive;
            }
            else
                color = Color_NoFixes;

            using (Brush brush = new SolidBrush(this.BackColor))
                graphics.FillRectangle(brush, e.ClipRectangle);
            using (Brush textBrush = new SolidBrush(color))
            using (Font font = new Font(FontName, FontSize)) {
                graphics.DrawString(this.Text, font, textBrush, this.ClientRectangle);
                if (_FixProvider != null && !_RequiresSubMenuChoice)
                    using (Pen linkPen = new Pen(color)) {
                        SizeF textSize = graphics.MeasureString(this.Text, font);
                        Point pointStart = new Point(2, (int)textSize.Height - 1);
                        Point pointEnd = new Point((int)textSize.Width - 3, (int)textSize.Height - 1);
                        graphics.DrawLine(linkPen, pointStart, pointEnd);
                        if (_HasMousePointer) {
                            pointStart.Y += 2;
                            pointEnd.Y += 2;
                            graphics.DrawLine(linkPen, pointStart, pointEnd);
                        }
                    }
            }
        }
        /// <summary>
        /// For labels whose fix can't run, WM_SETCURSOR sets the arrow and returns before the base
        /// LinkLabel can show its hand cursor. Messages reaching a disposed label are dropped, and
        /// exceptions are logged.
        /// </summary>
        protected override void WndProc(ref Message msg) {
            try {
                if (msg.Msg == (int)WindowMessage.WM_SETCURSOR)
                    if (_FixProvider == null || (_RequiresSubMenuChoice && _SubMenuItem == null)) {
                        NativeMethods.SetCursor(Cursors.Arrow.Handle);
                        return;
                    }
                if (!this.IsDisposed && !this.Disposing)
                    base.WndProc(ref msg);
            }
            catch (Exception ex) {
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
            }
        }
        /// <summary>
        /// The zoom window is made invisible before the fix runs; afterwards the preview is hidden
        /// and the zoom window is force-closed.
        /// </summary>
        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e) {
            base.OnLinkClicked(e);
            try {
                DocumentBarZoomWindow.MakeInvisible();
                this.ApplyFix();
                this.HidePreview();
                DocumentBarZoomWindow.HideWindow(CloseHintMode.ForceClosing);
            }
            catch (Exception ex) {
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
            }
        }
        protected override void OnMouseHover(EventArgs e) {
            base.OnMouseHover(e);
            this.ShowPreview();
        }
        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            _HasMousePointer = true;
            this.Invalidate();
        }
        /// <summary>
        /// Clearing the flag and repainting restores the inactive look, and the preview shown on
        /// hover is hidden.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            _HasMousePointer = false;
            this.Invalidate();
            this.HidePreview();
        }
        #endregion
    }
}
