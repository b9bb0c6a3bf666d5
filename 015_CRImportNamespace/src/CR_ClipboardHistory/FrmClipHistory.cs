/*
 * Shows the clipboard history as a modal grid of code views, lets the user pick one entry with the
 * keyboard or mouse, and pastes it into the editor after the form is gone. ShowClipboardHistory
 * creates the single static instance and registers it as a message filter. It then builds, lays
 * out and fills the views, highlights the cursor cell, positions the form and shows it with
 * ShowDialog. Key presses and mouse clicks move the shared static cursor row and column;
 * CloseAndPaste puts the chosen text on the clipboard, sets PasteOnClose and posts WM_CLOSE. After
 * cleanup and disposal, the paste runs. A timer maximizes the selected view while Ctrl is held.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Win32;
using Timer = System.Windows.Forms.Timer;
using DevExpress.ZenmeRix.PlugInCore;

using BarManager = DevExpress.ZenmeRix.Controls.XtraBars.BarManager;
using Bar = DevExpress.ZenmeRix.Controls.XtraBars.Bar;
using BarStaticItem = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem;
using BarItemPaintStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle;
using BarCanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle;
using BarDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle;
using LinkPersistInfo = DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo;
using BorderStyles = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles;

namespace CR_ClipboardHistory
{
    public partial class FrmClipHistory : ZenmeRixForm, IMessageFilter
    {
        /// <summary>
        /// Only builds the designer controls; the code views and panels are created later by the
        /// static CreateViews, called from ShowClipboardHistory.
        /// </summary>
        public FrmClipHistory()
        {
            InitializeComponent();
        }

        private void CloseAndPaste()
        {
            CloseAndPaste(ClipboardHistory.GetText(CursorIndex));
        }

        /// <summary>
        /// Removing the message filter first stops further clicks from being handled while the form
        /// closes. PasteOnClose tells ShowClipboardHistory to paste once ShowDialog returns.
        /// </summary>
        private void CloseAndPaste(string textToPaste)
        {
            Application.RemoveMessageFilter(this);
            PasteOnClose = true;
            // The clipboard is written only when the text differs and is not empty, so an empty
            // entry leaves the current clipboard contents to be pasted.
            if(textToPaste != Clipboard.GetText() && !string.IsNullOrEmpty(textToPaste))
                Clipboard.SetText(textToPaste);
            // WM_CLOSE is posted rather than Close being called, so the form closes only when the
            // message loop reaches it, after the current key or mouse handler has returned.
            NativeMethods.PostMessage((HWND)Handle, WindowMessage.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Needs _FrmClipHistory to exist, and must run before PositionViews, because AllViewsRect
        /// subtracts the status bar only when it is visible; the default is visible.
        /// </summary>
        static void LoadSettings()
        {
            using(DecoupledStorage storage = OptClipboardHistory.Storage)
                _FrmClipHistory.barStatus.Visible = storage.ReadBoolean("Settings", "ShowStatusBar", true);
        }

        /// <summary>
        /// Returns at once if a form is already open, so nested calls cannot open a second one.
        /// </summary>
        public static void ShowClipboardHistory()
        {
            if(_FrmClipHistory != null)
                return;

            _FrmClipHistory = new FrmClipHistory();

            PasteOnClose = false;
            // Records whether Ctrl was held when the form opened, so the timer does not maximize a
            // view until Ctrl has been released once.
            ControlKeyDownOnShow = ((Control.ModifierKeys & Keys.Control) == Keys.Control);
            try
            {
                Application.AddMessageFilter(_FrmClipHistory);
                LoadSettings();
                CreateViews();
                PositionViews();
                UpdateViews();
                ShowCursor();
                PositionForm();
                // Blocks until the form closes; the finally block then nulls the view slots,
                // unregisters the filter, disposes the form and clears the static field, so the
                // next call can open it again.
                _FrmClipHistory.ShowDialog(CodeRush.IDE);
            }
            finally
            {
                CleanUpViews(ClipboardHistory.LastIndex);
                Application.RemoveMessageFilter(_FrmClipHistory);
                if(_FrmClipHistory != null)
                    _FrmClipHistory.Dispose();
                _FrmClipHistory = null;
            }

            // Must delay pasting until after form is disposed so that CodeRush (onside the Form's
            // Dispose method) doesn't cancel the paste when it fails to get a valid code view.
            if(PasteOnClose)
                Paste();
        }

        /// <summary>Pastes the clipboard's text (the chosen entry) into the active editor.</summary>
        static void Paste()
        {
            CodeRush.Clipboard.Paste();
        }

        /// <summary>
        /// Area shared by all views: the client rectangle minus the status bar's height when the
        /// bar is visible, or Rectangle.Empty when no form is open. For example, a 599x476 client
        /// area with a 20-pixel bar gives 599x456.
        /// </summary>
        static Rectangle AllViewsRect
        {
            get
            {
                if(_FrmClipHistory == null)
                    return Rectangle.Empty;

                Rectangle result = _FrmClipHistory.ClientRectangle;
                if(_FrmClipHistory.barStatus.Visible)
                {
                    _FrmClipHistory.barManager1.ForceInitialize();
                    // The bar's height is read from its private barControl field by reflection;
                    // ForceInitialize is called before this read.
                    DevExpress.ZenmeRix.Controls.XtraBars.Controls.CustomBarControl bar = _FrmClipHistory.barStatus.GetType().GetField("barControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_FrmClipHistory.barStatus) as DevExpress.ZenmeRix.Controls.XtraBars.Controls.CustomBarControl;
                    result.Height -= bar.Height;
                }
                return result;
            }
        }

        /// <summary>
        /// Only clears the array slots; the panels remain in the form's Controls collection and are
        /// disposed with the form.
        /// </summary>
        static void CleanUpViews(int lastIndex)
        {
            for(int i = 0; i <= lastIndex; i++)
            {
                _CodeViews[i] = null;
                _Borders[i] = null;
            }
        }

        /// <summary>
        /// Both arrays have one slot per entry, LastIndex + 1, and the same index refers to the
        /// same entry in each. The views are added here without a size; PositionViews sizes them.
        /// </summary>
        static void CreateViews()
        {
            _CodeViews = new CodeView[ClipboardHistory.LastIndex + 1];
            _Borders = new Panel[ClipboardHistory.LastIndex + 1];

            // Code Views
            for(int i = 0; i <= ClipboardHistory.LastIndex; i++)
            {
                _CodeViews[i] = new CodeView();
                // Each code view sits CursorBorder pixels inside its panel, so the panel's
                // BackColor shows as a frame around it; that frame is the cursor highlight.
                _CodeViews[i].Location = new Point(CursorBorder, CursorBorder);
                // Borders
                _Borders[i] = new Panel();
                _Borders[i].Controls.Add(_CodeViews[i]);
                _FrmClipHistory.Controls.Add(_Borders[i]);
            }
        }

        static void DistributeViewsEvenly()
        {
            // With a 600x456 area, 3 columns and 2 rows, each cell is 200x228 and its code view is
            // 194x222. Remainders from the integer division are left unused at the right and
            // bottom edges.
            int viewWidth = AllViewsRect.Width / ClipboardHistory.ColumnCount;
            int viewHeight = AllViewsRect.Height / ClipboardHistory.RowCount;
            Size contentSize = new Size(viewWidth - (CursorBorder * 2), viewHeight - (CursorBorder * 2));
            Size borderSize = new Size(viewWidth, viewHeight);

            for(int row = 0; row < ClipboardHistory.RowCount; row++)
            {
                for(int col = 0; col < ClipboardHistory.ColumnCount; col++)
                {
                    int index = GetIndex(row, col);
                    CodeView codeView = _CodeViews[index];
                    Panel border = _Borders[index];
                    if(codeView == null || border == null)
                        continue;

                    border.Size = borderSize;
                    border.Location = new Point(viewWidth * col, viewHeight * row);

                    codeView.Size = contentSize;
                }
            }
        }

        /// <summary>
        /// The selected panel is stretched over the whole area and brought to the front, covering
        /// the other cells, which keep their grid size underneath.
        /// </summary>
        static void MaximizeActiveView()
        {
            int activeIndex = GetIndex(_CursorRow, _CursorColumn);
            CodeView activeCodeView = _CodeViews[activeIndex];
            Panel activeBorder = _Borders[activeIndex];
            if(activeCodeView == null || activeBorder == null)
                return;

            Rectangle contentRect = AllViewsRect;
            contentRect.Inflate(-CursorBorder, -CursorBorder);
            activeCodeView.Size = contentRect.Size;
            activeBorder.Size = AllViewsRect.Size;
            activeBorder.Location = new Point(0, 0);
            activeBorder.BringToFront();
        }

        /// <summary>
        /// Returns when no instance is stored; Resize can fire while the constructor sets
        /// ClientSize, before ShowClipboardHistory stores the instance. Going back from maximized
        /// to the grid lets DistributeViewsEvenly restore the enlarged panel's cell size and
        /// location.
        /// </summary>
        static void PositionViews()
        {
            if(_FrmClipHistory == null)
                return;

            if(_ActiveViewMaximized)
            {
                MaximizeActiveView();
                return;
            }

            DistributeViewsEvenly();
        }

        /// <summary>
        /// Entries with no language are shown as plain text in the system default font; others use
        /// their language and the editor font. A null entry or view is skipped, so that slot keeps
        /// whatever text it had before.
        /// </summary>
        static void UpdateViews()
        {
            for(int index = 0; index <= ClipboardHistory.LastIndex; index++)
            {
                ClipboardHistoryEntry entry = ClipboardHistory.Entries[index];
                CodeView view = _CodeViews[index];
                if(entry == null || view == null)
                    continue;

                if(string.IsNullOrEmpty(entry.Language))
                {
                    view.LanguageID = "PlainText";
                    view.UseEditorFont = false;
                    view.Font = SystemFonts.DefaultFont;
                }
                else
                {
                    view.LanguageID = entry.Language;
                    view.UseEditorFont = true;
                }
                view.Text = entry.Text;
            }
        }

        /// <summary>
        /// Row-major index of the cursor cell; the setter splits the value into row and column and
        /// then wraps them into the grid.
        /// </summary>
        internal static int CursorIndex
        {
            get { return GetIndex(_CursorRow, _CursorColumn); }
            set
            {
                SetIndex(value);
                KeepCursorInBounds();
            }
        }

        /// <summary>
        /// With 3 columns, row 1 and column 2 give index 5.
        /// </summary>
        static int GetIndex(int row, int column)
        {
            return (row * ClipboardHistory.ColumnCount) + column;
        }

        /// <summary>
        /// Hides the highlight by painting the cursor's panel in the form's own back color.
        /// </summary>
        static void HideCursor()
        {
            if(_FrmClipHistory == null)
                return;
            SetBorderColor(CursorIndex, _FrmClipHistory.BackColor);
        }

        static void KeepCursorInBounds()
        {
            KeepValueInBounds(ref _CursorRow, ClipboardHistory.RowCount);
            KeepValueInBounds(ref _CursorColumn, ClipboardHistory.ColumnCount);
        }

        /// <summary>
        /// Wraps by one period only: with a limit of 3, -1 becomes 2 and 3 becomes 0; values
        /// further out of range stay out of range.
        /// </summary>
        static void KeepValueInBounds(ref int value, int upperLimit)
        {
            if(value < 0)
                value += upperLimit;
            if(value >= upperLimit)
                value -= upperLimit;
        }

        /// <summary>
        /// The old cell is unhighlighted before the row or column changes, or its highlight would
        /// remain. On a 3-column grid, moving right from column 2 wraps to column 0 of the same
        /// row. When maximized, the layout is redone so that the newly selected cell fills the
        /// form.
        /// </summary>
        static void MoveCursor(int rowDelta, int columnDelta)
        {
            HideCursor();
            _CursorRow += rowDelta;
            _CursorColumn += columnDelta;
            KeepCursorInBounds();
            if(_ActiveViewMaximized)
                PositionViews();
            ShowCursor();
        }

        static void MoveCursorTo(int newRow, int newColumn)
        {
            HideCursor();
            _CursorRow = newRow;
            _CursorColumn = newColumn;
            KeepCursorInBounds();
            ShowCursor();
        }

        static void MoveCursorTo(int index)
        {
            HideCursor();
            CursorIndex = index;
            ShowCursor();
        }

        /// <summary>
        /// Indices beyond the last entry are ignored, so a cursor on a grid cell with no entry
        /// draws no highlight.
        /// </summary>
        static void SetBorderColor(int index, Color backgroundColor)
        {
            if(index < 0 || index > ClipboardHistory.LastIndex)
                return;

            Panel border = _Borders[index];
            if(border != null)
                border.BackColor = backgroundColor;
        }

        /// <summary>
        /// Inverse of GetIndex: with 3 columns, index 5 gives row 1 and column 2.
        /// </summary>
        static void SetIndex(int index)
        {
            _CursorRow = index / ClipboardHistory.ColumnCount;
            _CursorColumn = index % ClipboardHistory.ColumnCount;
        }

        static void ShowCursor()
        {
            SetBorderColor(CursorIndex, SelectedBorderColor);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // 0x0100 and 0x0104 are WM_KEYDOWN and WM_SYSKEYDOWN; with Alt held, key presses
            // arrive as system key messages.
            const int keyDownMessage = 0x0100;
            const int sysKeyDownMessage = 0x0104;

            // Back, LButton and MButton add up to 13, the value of Keys.Return, so this test
            // matches Alt+Enter, the shortcut shown on the Paste as menu item.
            if(msg.Msg == sysKeyDownMessage && keyData == (Keys.Alt | Keys.Back | Keys.LButton | Keys.MButton))
            {
                PasteAsTargetLanguage();
                return true;
            }

            if(msg.Msg == keyDownMessage)
                switch(keyData)
                {
                    case Keys.Return:
                        CloseAndPaste();
                        return true;
                    // Closes without setting PasteOnClose, so nothing is pasted.
                    case Keys.Escape:
                        Close();
                        return true;
                    case Keys.Left:
                    // Ctrl plus an arrow moves the cursor just like the plain arrow, so the user
                    // can navigate while holding Ctrl to keep the view maximized.
                    case Keys.Left | Keys.Control:
                        MoveCursor(0, -1);
                        return true;
                    case Keys.Right:
                    case Keys.Right | Keys.Control:
                        MoveCursor(0, 1);
                        return true;
                    case Keys.Up:
                    case Keys.Up | Keys.Control:
                        MoveCursor(-1, 0);
                        return true;
                    case Keys.Down:
                    case Keys.Down | Keys.Control:
                        MoveCursor(1, 0);
                        return true;
                }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Called for each message in the thread's message loop while the form is registered.
        /// 0x201, 0x204 and 0x203 are the left-button-down, right-button-down and left-double-click
        /// messages. The highlight is redrawn on every message, whatever its type.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int leftButtonDown = 0x201;
            const int rightButtonDown = 0x204;
            const int leftButtonDoubleClick = 0x203;

            ShowCursor();
            bool doPaste;
            switch(m.Msg)
            {
                case leftButtonDown:
                case rightButtonDown:
                    doPaste = false;
                    break;
                case leftButtonDoubleClick:
                    doPaste = true;
                    break;
                default:
                    return false;
            }

            // A click on a WheelPanel is mapped to its parent; the resulting control is matched
            // against the panels and code views to find the entry index. Returning true consumes
            // the click. A click outside any cell returns false and is handled normally.
            Control window = Control.FromHandle(m.HWnd);
            if(window is WheelPanel)
                window = window.Parent;
            if(window == null)
                return false;

            for(int i = 0; i <= ClipboardHistory.LastIndex; i++)
                if(_Borders[i] == window || _CodeViews[i] == window)
                {
                    MoveCursorTo(i);
                    if(doPaste)
                        CloseAndPaste();
                    return true;
                }

            return false;
        }

        /// <summary>
        /// With the editor focused, the form first tries to cover the largest visible document
        /// window, then the active text view. Otherwise it is placed beside the focused control.
        /// </summary>
        static void PositionForm()
        {
            if(_FrmClipHistory == null)
                return;

            if(CodeRush.Editor.HasFocus)
            {
                if(PositionFormOverLargestDocumentWindow())
                    return;
                PositionFormOverTextView();
            }
            else
                PositionFormNearActiveControl();
        }

        /// <summary>
        /// EnvDTE window collections are 1-based. Because the test uses &gt;=, a later window of
        /// equal size replaces an earlier one. Any exception from the automation calls returns
        /// false, so the caller falls back to the text view.
        /// </summary>
        static bool PositionFormOverLargestDocumentWindow()
        {
            try
            {
                Document doc = CodeRush.Documents.Active;
                if(doc == null)
                    return false;
                EnvDTE.Windows windows = doc.Windows;
                if(windows == null)
                    return false;
                if(windows.Count == 0)
                    return false;
                Rectangle bounds = Rectangle.Empty;
                int count;
                count = windows.Count;
                for(int i = 1; i <= count; i++)
                {
                    EnvDTE.Window window = windows.Item(i);
                    if(window.Visible && window.Width >= bounds.Width && window.Height >= bounds.Height)
                        bounds = new Rectangle(window.Left, window.Top, window.Width, window.Height);
                }

                if(bounds.IsEmpty)
                    return false;
                _FrmClipHistory.Bounds = bounds;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// GetFocus returns the window with keyboard focus in the calling thread. With no such
        /// window, the form keeps its current bounds.
        /// </summary>
        static void PositionFormNearActiveControl()
        {
            HWND focusHandle = NativeMethods.GetFocus();
            if(focusHandle == HWND.Empty)
                return;

            Rectangle focusedControlBounds = (Rectangle)focusHandle.WindowRect;
            Screen screen = Screen.FromRectangle(focusedControlBounds);
            if(screen == null)
                return;

            Rectangle screenBounds = screen.WorkingArea;
            CorrectWindowRect(ref focusedControlBounds, screenBounds);
            Rectangle rect = GetWindowBounds(focusedControlBounds, screenBounds);
            _FrmClipHistory.Bounds = rect;
        }

        /// <summary>
        /// Picks the largest free strip of the screen around the window. For a 1920x1080 screen at
        /// 0,0 and a 600x800 window at 100,100, the spaces are top 100, left 100, right 1220 and
        /// bottom 180. Right is largest and exceeds 480, a quarter of the width, so the result is
        /// 700,0,1220,1080. Ties are decided in the order left, right, top, bottom.
        /// </summary>
        static Rectangle GetWindowBounds(Rectangle window, Rectangle screen)
        {
            int topSpace = window.Top - screen.Top;
            int leftSpace = window.Left - screen.Left;
            int rightSpace = screen.Right - window.Right;
            int bottomSpace = screen.Bottom - window.Bottom;
            int maxSpace = Math.Max(topSpace, Math.Max(leftSpace, Math.Max(rightSpace, bottomSpace)));

            int genericWidth = screen.Height * 40 / 100;
            int sideWidth = screen.Width * 25 / 100;
            int topHeight = screen.Height * 25 / 100;

            // Fallback when no strip is large enough: a full-width band along the bottom of the
            // screen, as tall as 40% of the screen height.
            Rectangle windowBounds = new Rectangle(screen.Left, screen.Top + (screen.Height - genericWidth), screen.Width, genericWidth);

            if(leftSpace == maxSpace && maxSpace > sideWidth)
                windowBounds = new Rectangle(screen.Left, screen.Top, leftSpace, screen.Height);
            else if(rightSpace == maxSpace && maxSpace > sideWidth)
                windowBounds = new Rectangle(screen.Right - rightSpace, screen.Top, rightSpace, screen.Height);
            else if(topSpace == maxSpace && maxSpace > topHeight)
                windowBounds = new Rectangle(screen.Left, screen.Top, screen.Width, topSpace);
            else if(bottomSpace == maxSpace && maxSpace > topHeight)
                windowBounds = new Rectangle(screen.Left, screen.Bottom - bottomSpace, screen.Width, bottomSpace);

            return windowBounds;
        }

        /// <summary>
        /// Shrinks a dimension only when it is larger than the screen, and then aligns that edge
        /// with the screen's edge. For example, a height of 1200 on a 1080-pixel screen becomes
        /// 1080 with top set to screen.Top. A smaller rectangle that is partly off-screen is not
        /// moved, and empty rectangles are left alone.
        /// </summary>
        static void CorrectWindowRect(ref Rectangle rect, Rectangle screen)
        {
            if(rect.IsEmpty || screen.IsEmpty)
                return;
            int left = rect.Left;
            int top = rect.Top;
            int width = rect.Width;
            int height = rect.Height;
            if(width > screen.Width)
            {
                width = screen.Width;
                left = screen.Left;
            }
            if(height > screen.Height)
            {
                height = screen.Height;
                top = screen.Top;
            }
            rect = new Rectangle(left, top, width, height);
        }

        /// <summary>
        /// Converts the text view's bounds to screen coordinates; with no active view the bounds
        /// are not changed.
        /// </summary>
        static void PositionFormOverTextView()
        {
            TextView textView = CodeRush.TextViews.Active;
            if(textView != null)
                _FrmClipHistory.Bounds = textView.ToScreenRect(textView.Bounds);
        }

        /// <summary>
        /// Refreshes the view texts if the clipboard changes while the form is open.
        /// </summary>
        void zenmeRixEvents1_ClipboardChanged(ClipboardChangedEventArgs ea)
        {
            UpdateViews();
        }

        void FrmClipHistory_Resize(object sender, EventArgs e)
        {
            PositionViews();
        }

        /// <summary>
        /// Compares the settings before and after OptClipboardHistory.Show returns. If the grid
        /// size changed, the old panels are removed and disposed along with the code views they
        /// contain. The cursor is then clamped to the new grid, for example row 2 becomes row 1
        /// with two rows. Finally the views are rebuilt and focus returns to the form. If only the
        /// colour changed, the highlight is repainted.
        /// </summary>
        void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Color beforeColor = SelectedBorderColor;
            int beforeRowCount = ClipboardHistory.RowCount;
            int beforeColumnCount = ClipboardHistory.ColumnCount;
            OptClipboardHistory.Show();
            if(beforeRowCount != ClipboardHistory.RowCount || beforeColumnCount != ClipboardHistory.ColumnCount)
            {
                int beforeCount = beforeRowCount * beforeColumnCount;
                for(int i = 0; i < beforeCount; i++)
                {
                    Controls.Remove(_Borders[i]);
                    _Borders[i].Dispose();
                    _CodeViews[i] = null;
                    _Borders[i] = null;
                }

                _CursorRow = Math.Min(_CursorRow, ClipboardHistory.RowCount - 1);
                _CursorColumn = Math.Min(_CursorColumn, ClipboardHistory.ColumnCount - 1);
                CreateViews();
                PositionViews();
                UpdateViews();
                ShowCursor();
                Focus();
                return;
            }
            if(beforeColor != SelectedBorderColor)
                ShowCursor();
        }

        void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseAndPaste();
        }

        /// <summary>
        /// Polls the Ctrl key. If Ctrl was held when the form opened, nothing happens until it has
        /// been released once. After that, while the form is active, the maximized state is toggled
        /// only when it differs from the Ctrl state: held means maximized, released means grid.
        /// </summary>
        void tmrCheckControl_Tick(object sender, EventArgs e)
        {
            Keys modifierKeys = Control.ModifierKeys & Keys.Control;
            if(ControlKeyDownOnShow)
            {
                if(modifierKeys == Keys.Control)
                    return;
                ControlKeyDownOnShow = false;
            }
            if(!_IsActive)
                return;
            if((!_ActiveViewMaximized && modifierKeys == Keys.Control) || (_ActiveViewMaximized && modifierKeys != Keys.Control))
            {
                _ActiveViewMaximized = !_ActiveViewMaximized;
                PositionViews();
            }
        }

        /// <summary>
        /// The layout is redone because AllViewsRect depends on the bar's visibility. The new state
        /// is saved under the same setting that LoadSettings reads.
        /// </summary>
        void toggleStatusBarVisibilityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            barStatus.Visible = !barStatus.Visible;
            PositionViews();
            using(DecoupledStorage storage = OptClipboardHistory.Storage)
                storage.WriteBoolean("Settings", "ShowStatusBar", barStatus.Visible);
        }

        /// <summary>
        /// Both outputs stay null unless the cursor entry has a language that differs from the
        /// active one. Each language is then dropped if it does not support types, so conversion is
        /// offered only when both remain.
        /// </summary>
        static void GetLanguagesForConversion(out LanguageExtensionBase sourceLanguage, out LanguageExtensionBase targetLanguage)
        {
            sourceLanguage = null;
            targetLanguage = null;

            ClipboardHistoryEntry entry = ClipboardHistory.GetEntry(CursorIndex);
            if(entry == null || string.IsNullOrEmpty(entry.Language) || entry.Language == CodeRush.Language.Active)
                return;

            sourceLanguage = CodeRush.Language.GetLanguageExtension(entry.Language);
            targetLanguage = CodeRush.Language.ActiveExtension;

            if(sourceLanguage != null && !sourceLanguage.SupportsTypes)
                sourceLanguage = null;
            if(targetLanguage != null && !targetLanguage.SupportsTypes)
                targetLanguage = null;
        }

        /// <summary>
        /// The Paste as item is hidden unless a conversion is possible; its text names the target
        /// language.
        /// </summary>
        void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            itmPasteAs.Visible = false;
            LanguageExtensionBase sourceLanguage, targetLanguage;
            GetLanguagesForConversion(out sourceLanguage, out targetLanguage);
            if(sourceLanguage == null || targetLanguage == null)
                return;
            itmPasteAs.Visible = true;
            itmPasteAs.Text = string.Format("Paste as {0}", targetLanguage.LanguageID);
        }

        /// <summary>
        /// Parses the entry with the source language's parser and generates the result in the
        /// target language. If any step yields null, the entry is pasted unchanged instead.
        /// </summary>
        void PasteAsTargetLanguage()
        {
            LanguageExtensionBase sourceLanguage, targetLanguage;
            GetLanguagesForConversion(out sourceLanguage, out targetLanguage);
            if(sourceLanguage != null && targetLanguage != null)
            {
                ParserBase sourceLanguageParser = CodeRush.Language.GetParserFromLanguageID(sourceLanguage.LanguageID);
                if(sourceLanguageParser != null)
                {
                    LanguageElement sourceElement = sourceLanguageParser.ParseString(ClipboardHistory.GetText(CursorIndex));
                    if(sourceElement != null)
                    {
                        CloseAndPaste(CodeRush.Language.GenerateElement(sourceElement, targetLanguage));
                        return;
                    }
                }
            }
            CloseAndPaste();
        }

        void itmPasteAs_Click(object sender, EventArgs e)
        {
            PasteAsTargetLanguage();
        }

        /// <summary>
        /// _IsActive lets the timer ignore Ctrl while another window is active.
        /// </summary>
        void FrmClipHistory_Activated(object sender, EventArgs e)
        {
            _IsActive = true;
        }

        void FrmClipHistory_Deactivate(object sender, EventArgs e)
        {
            _IsActive = false;
        }

        /// <summary>
        /// components holds the events object, timer, context menu and bar manager, all created
        /// with it, so disposing it releases them before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu, status bar and timer, and attaches every event handler. The
        /// timer is enabled from the start. Setting ClientSize here can raise Resize before the
        /// static instance is stored.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            zenmeRixEvents1 = new ZenmeRixEvents(components);
            tmrCheckControl = new Timer(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            pasteToolStripMenuItem = new ToolStripMenuItem();
            itmPasteAs = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            toggleStatusBarVisibilityToolStripMenuItem = new ToolStripMenuItem();
            optionsToolStripMenuItem = new ToolStripMenuItem();
            barManager1 = new BarManager(components);
            barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barStatus = new Bar();
            lblStatusText = new BarStaticItem();
            ((System.ComponentModel.ISupportInitialize)(zenmeRixEvents1)).BeginInit();
            contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(barManager1)).BeginInit();
            SuspendLayout();
            // 
            // zenmeRixEvents1
            // 
            zenmeRixEvents1.ClipboardChanged += zenmeRixEvents1_ClipboardChanged;
            // 
            // tmrCheckControl
            // 
            tmrCheckControl.Enabled = true;
            tmrCheckControl.Tick += tmrCheckControl_Tick;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            pasteToolStripMenuItem,
            itmPasteAs,
            toolStripMenuItem1,
            toggleStatusBarVisibilityToolStripMenuItem,
            optionsToolStripMenuItem});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(212, 98);
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.ShortcutKeyDisplayString = "Enter";
            pasteToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            pasteToolStripMenuItem.Text = "Paste";
            pasteToolStripMenuItem.Click += pasteToolStripMenuItem_Click;
            // 
            // itmPasteAs
            // 
            itmPasteAs.Name = "itmPasteAs";
            itmPasteAs.ShortcutKeyDisplayString = "Alt+Enter";
            itmPasteAs.Size = new System.Drawing.Size(211, 22);
            itmPasteAs.Text = "Paste as";
            itmPasteAs.Click += itmPasteAs_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(208, 6);
            // 
            // toggleStatusBarVisibilityToolStripMenuItem
            // 
            toggleStatusBarVisibilityToolStripMenuItem.Name = "toggleStatusBarVisibilityToolStripMenuItem";
            toggleStatusBarVisibilityToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            toggleStatusBarVisibilityToolStripMenuItem.Text = "Toggle status bar visibility";
            toggleStatusBarVisibilityToolStripMenuItem.Click += toggleStatusBarVisibilityToolStripMenuItem_Click;
            // 
            // optionsToolStripMenuItem
            // 
            optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            optionsToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            optionsToolStripMenuItem.Text = "Options...";
            optionsToolStripMenuItem.Click += optionsToolStripMenuItem_Click;
            // 
            // barManager1
            // 
            barManager1.Bars.AddRange(new Bar[] {
            barStatus});
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            lblStatusText});
            barManager1.MaxItemId = 1;
            barManager1.StatusBar = barStatus;
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new Point(0, 0);
            barDockControlTop.Size = new Size(599, 0);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new Point(0, 456);
            barDockControlBottom.Size = new Size(599, 20);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new Point(0, 0);
            barDockControlLeft.Size = new Size(0, 456);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new Point(599, 0);
            barDockControlRight.Size = new Size(0, 456);
            // 
            // barStatus
            // 
            barStatus.BarName = "Status bar";
            barStatus.CanDockStyle = BarCanDockStyle.Bottom;
            barStatus.DockCol = 0;
            barStatus.DockStyle = BarDockStyle.Bottom;
            barStatus.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(lblStatusText)});
            barStatus.OptionsBar.AllowQuickCustomization = false;
            barStatus.OptionsBar.DrawDragBorder = false;
            barStatus.OptionsBar.UseWholeRow = true;
            barStatus.Text = "Status bar";
            // 
            // lblStatusText
            // 
            lblStatusText.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Spring;
            lblStatusText.Border = BorderStyles.Default;
            lblStatusText.Caption = "Arrow keys to select, Enter to paste, Escape to cancel. Hold down Ctrl to maximize code view.";
            lblStatusText.Id = 0;
            lblStatusText.Name = "lblStatusText";
            lblStatusText.TextAlignment = StringAlignment.Near;
            lblStatusText.Width = 32;
            // 
            // FrmClipHistory
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(599, 476);
            ContextMenuStrip = contextMenuStrip1;
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            MinimizeBox = false;
            Name = "FrmClipHistory";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Clipboard History";
            Activated += FrmClipHistory_Activated;
            Deactivate += FrmClipHistory_Deactivate;
            Resize += FrmClipHistory_Resize;
            ((System.ComponentModel.ISupportInitialize)(zenmeRixEvents1)).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(barManager1)).EndInit();
            ResumeLayout(false);

        }

        DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents zenmeRixEvents1;
        Timer tmrCheckControl;
        ContextMenuStrip contextMenuStrip1;
        ToolStripSeparator toolStripMenuItem1;
        ToolStripMenuItem optionsToolStripMenuItem;
        ToolStripMenuItem pasteToolStripMenuItem;
        ToolStripMenuItem toggleStatusBarVisibilityToolStripMenuItem;
        ToolStripMenuItem itmPasteAs;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager1;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStatus;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem lblStatusText;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;

        private const int _ActiveControlBorder = 8;
        /// <summary>
        /// True while Ctrl holds the selected view maximized; PositionViews chooses its layout from
        /// this field.
        /// </summary>
        private static bool _ActiveViewMaximized;
        /// <summary>
        /// Set by CloseAndPaste, and read only after the dialog has closed and been disposed.
        /// </summary>
        internal static bool PasteOnClose;
        private static bool ControlKeyDownOnShow;
        /// <summary>
        /// Cursor position in the grid. KeepCursorInBounds wraps both values, except where
        /// optionsToolStripMenuItem_Click clamps them to the new grid.
        /// </summary>
        private static int _CursorRow;
        private static int _CursorColumn;
        /// <summary>
        /// The one open form, or null; ShowClipboardHistory refuses to open another while this is
        /// set.
        /// </summary>
        private static FrmClipHistory _FrmClipHistory;
        /// <summary>
        /// The view and panel for entry i are both at index i.
        /// </summary>
        private static CodeView[] _CodeViews;
        private static Panel[] _Borders;
        private bool _IsActive;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Width in pixels of the coloured frame around each code view that marks the cursor.
        /// </summary>
        static int CursorBorder = 3;
        /// <summary>
        /// Colour of the cursor frame; the options handler repaints the cursor when it changes.
        /// </summary>
        internal static Color SelectedBorderColor = Defaults.CursorColor;

    }
}
