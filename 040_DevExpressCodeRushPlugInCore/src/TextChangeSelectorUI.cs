using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    /// <summary>
    /// What the user sees of a change selector session: the change's sign in the editor, a
    /// window with the control panel below it and, when ShowHint is on, the shortcut hint of the
    /// Text Replacer actions. The panel's buttons raise this object's events, which the selector
    /// turns into steps. Texts come from LoadUserInterfaceText, the panel from
    /// CreateTextChangeControlPanel.
    /// </summary>
    public class TextChangeSelectorUI : Component
    {
        protected string _WrongLocationText;
        protected string _LockedFilesTitle;
        protected string _SourceControlTitle;
        protected string _CanNotBeCheckedOutMessage;
        protected string _CheckOutMessage;
        protected string _AcceptActionName;
        protected string _AcceptAllActionName;
        protected string _FocusPreviousActionName;
        protected string _FocusNextActionName;
        protected string _StopActionName;
        protected string _SuspendActionName;
        protected string _HintTitle;
        protected string _AcceptBehavior;
        protected string _AcceptAllBehavior;
        protected string _FocusPreviousBehavior;
        protected string _FocusNextBehavior;
        protected string _StopBehavior;
        protected string _SuspendBehavior;
        protected string _Key;
        protected string _Behavior;
        protected string _UndefinedText;
        protected string _OrText;

        private TextView _View;
        private SourceRange _Range = SourceRange.Empty;
        private string _NewText;
        private bool _ShowHint = true;
        private bool _Visible;
        private bool _PositionIsWrong;
        private Form _Window;
        private TextChangeControlPanel _Panel;
        private ShortcutsHint _Hint;
        private readonly TextChangeSelectorSign _Sign = new TextChangeSelectorSign();

        public event EventHandler Accepted;
        public event EventHandler AcceptedAll;
        public event EventHandler Cancelled;
        public event EventHandler FocusedNext;
        public event EventHandler FocusedPrevious;
        public event EventHandler Stopped;
        public event EventHandler Resumed;
        public event EventHandler Suspended;

        public TextChangeSelectorUI()
        {
            LoadUserInterfaceText();
        }

        public TextChangeSelectorUI(IContainer container) : this()
        {
            container.Add(this);
        }

        protected virtual void LoadUserInterfaceText()
        {
            _WrongLocationText = "The change can't be shown: its place is no longer in the document.";
            _LockedFilesTitle = "Locked Files";
            _SourceControlTitle = "Source Control";
            _CanNotBeCheckedOutMessage = "The file can't be checked out.";
            _CheckOutMessage = "The file will be checked out.";
            _AcceptActionName = "Text Replacer Accept";
            _AcceptAllActionName = "Text Replacer Accept All";
            _FocusPreviousActionName = "Text Replacer Show Previous";
            _FocusNextActionName = "Text Replacer Show Next";
            _StopActionName = "Text Replacer Stop";
            _SuspendActionName = "Text Replacer Suspend";
            _HintTitle = "Text Replacer";
            _AcceptBehavior = "Accept this change";
            _AcceptAllBehavior = "Accept all changes";
            _FocusPreviousBehavior = "Show the previous change";
            _FocusNextBehavior = "Show the next change";
            _StopBehavior = "Stop";
            _SuspendBehavior = "Suspend";
            _Key = "Key";
            _Behavior = "Behavior";
            _UndefinedText = "Undefined";
            _OrText = " or ";
        }

        protected virtual TextChangeControlPanel CreateTextChangeControlPanel()
        {
            return new TextChangeControlPanel();
        }

        void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region Properties
        public string Title
        {
            get { return _HintTitle; }
            set { _HintTitle = value; }
        }

        public bool ShowHint
        {
            get { return _ShowHint; }
            set { _ShowHint = value; }
        }

        /// <summary>Screen location of the selector's window (below the change).</summary>
        public Point Location
        {
            get { return _Window == null ? Point.Empty : _Window.Location; }
        }

        public SourceRange Range
        {
            get { return _Range; }
        }

        public string NewText
        {
            get { return _NewText; }
        }

        /// <summary>True when the change's range no longer lies in the shown document.</summary>
        public bool PositionIsWrong
        {
            get { return _PositionIsWrong; }
        }
        #endregion

        #region Showing
        public void UpdateUI(TextView view, int replacementsCount, SourceRange range, string newText)
        {
            UpdateUI(view, 1, replacementsCount, range, newText, false);
        }

        public void UpdateUI(TextView view, int replacementNumber, int replacementsCount, SourceRange range, string newText, bool textWasChanged)
        {
            _View = view;
            _Range = range;
            _NewText = newText;
            TextDocument document = view == null ? null : view.TextDocument as TextDocument;
            _PositionIsWrong = document == null || range.IsEmpty || range.Start.Line < 1 || range.End.Line > document.LineCount;
            EnsureWindow();
            _Panel.UpdateState(replacementNumber, replacementsCount, textWasChanged, document != null && document.ReadOnly);
            _Panel.Suspended = false;
            if (!_PositionIsWrong)
            {
                TextChangeArgs change = new TextChangeArgs(document, range, newText);
                change.TextWasChanged = textWasChanged;
                _Sign.SetParameters(view, change);
            }
            PlaceWindow();
            _Visible = true;
            if (_ShowHint)
                ShowShortcutsHint();
            if (view != null)
                view.Invalidate();
        }

        void EnsureWindow()
        {
            if (_Window != null)
                return;
            _Panel = CreateTextChangeControlPanel();
            _Panel.ReplaceClicked += delegate { Raise(Accepted); };
            _Panel.ReplaceAllClicked += delegate { Raise(AcceptedAll); };
            _Panel.PreviousClicked += delegate { Raise(FocusedPrevious); };
            _Panel.NextClicked += delegate { Raise(FocusedNext); };
            _Panel.StopClicked += delegate { Raise(Stopped); };
            _Panel.SuspendClicked += delegate { Raise(Suspended); };
            _Panel.ResumeClicked += delegate { Raise(Resumed); };
            _Window = new Form();
            _Window.FormBorderStyle = FormBorderStyle.None;
            _Window.ShowInTaskbar = false;
            _Window.StartPosition = FormStartPosition.Manual;
            _Window.KeyPreview = true;
            _Window.KeyDown += delegate(object sender, KeyEventArgs e) {
                if (e.KeyCode == Keys.Escape)
                    Raise(Cancelled);
            };
            _Window.ClientSize = _Panel.Size;
            _Window.Controls.Add(_Panel);
        }

        void PlaceWindow()
        {
            if (_View == null || _PositionIsWrong)
            {
                _Window.Text = _WrongLocationText;
                return;
            }
            Point below = _View.GetScreenPoint(_Range.End.Line + 1, 1);
            _Window.Location = below;
            if (!_Window.Visible)
                _Window.Show();
        }

        void ShowShortcutsHint()
        {
            if (_Hint == null)
            {
                _Hint = new ShortcutsHint();
                _Hint.Shortcuts.Add(_AcceptActionName, _AcceptBehavior);
                _Hint.Shortcuts.Add(_AcceptAllActionName, _AcceptAllBehavior);
                _Hint.Shortcuts.Add(_FocusPreviousActionName, _FocusPreviousBehavior);
                _Hint.Shortcuts.Add(_FocusNextActionName, _FocusNextBehavior);
                _Hint.Shortcuts.Add(_SuspendActionName, _SuspendBehavior);
                _Hint.Shortcuts.Add(_StopActionName, _StopBehavior);
            }
            _Hint.Title = _HintTitle;
            _Hint.Key = _Key;
            _Hint.Behavior = _Behavior;
            _Hint.UndefinedText = _UndefinedText;
            _Hint.OrText = _OrText;
            _Hint.Show();
        }

        /// <summary>Draws the change's sign (the old text marked, the new text beside it) in the view it is shown in.</summary>
        public void DrawUI(EditorPaintEventArgs ea)
        {
            if (!_Visible || _PositionIsWrong || ea == null || ea.TextView != _View)
                return;
            _Sign.Draw(_View);
        }

        public void HideUI()
        {
            _Visible = false;
            if (_Window != null)
                _Window.Hide();
            if (_Hint != null)
                _Hint.Hide();
            if (_View != null && !_View.IsDisposed)
                _View.Invalidate();
        }

        /// <summary>The change stops showing; the window stays, its suspend button now resumes.</summary>
        public bool Suspend()
        {
            if (!_Visible)
                return false;
            _Visible = false;
            if (_Panel != null)
                _Panel.Suspended = true;
            if (_Hint != null)
                _Hint.Hide();
            if (_View != null && !_View.IsDisposed)
                _View.Invalidate();
            return true;
        }

        public bool Resume()
        {
            if (_Window == null || _View == null || _View.IsDisposed)
                return false;
            _Panel.Suspended = false;
            _Visible = true;
            PlaceWindow();
            _View.Invalidate();
            return true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Window != null)
                    _Window.Dispose();
                if (_Hint != null)
                    _Hint.Dispose();
                _Window = null;
                _Hint = null;
            }
            base.Dispose(disposing);
        }
    }
}
