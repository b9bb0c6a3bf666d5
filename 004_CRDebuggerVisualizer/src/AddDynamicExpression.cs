/*
 * Dialog that edits the display template for one type name in a DynamicExpressionList. The
 * two-argument constructor stores the list, then setting TypeName looks up the type's existing
 * default expression and loads its template into the memo, whose change event keeps the Add and
 * Replace buttons in step. The brace buttons insert {…}, {original} or {this} at the caret or
 * around the selection, and the key and mouse handlers watch the selection to refresh which of
 * them apply. Add stores a new expression and Replace rewrites the one found; both set
 * DialogResult to OK. Activating the form shows a floating hint next to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CR_DebuggerVisualizer;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using CodeRushDC = DevExpress.CodeRush.Core.CodeRush;

namespace CR_DebuggerVisualizer
{
    partial class AddDynamicExpression : ZenmeRixForm
    {
        /// <summary>
        /// Gap in pixels between the form and the hint, used both across and down.
        /// </summary>
        private const int INT_HintVertAndHorzOffset = 20;
        /// <summary>
        /// The doubled braces come out of string.Format as literal {this} and {original}, while {0}
        /// takes the type name.
        /// </summary>
        private const string STR_BigHintText = "This dialog lets you define custom expression used to visualize instances of {0}.\r\n\r\nYou can use similar syntax as in DebuggerDisplayAttribute.\r\n\r\nYou don't need to provide {{this}} references - they are optional and will be implicitly inserted for you.\r\nYou should fully qualify referenced type names.\r\nYou can refer to original debugger value using {{original}} syntax token in your expression.";
        private const string STR_CustomizeDisplayOfType = "Customize display of {0} type:";

        /// <summary>
        /// Hint granted on the latest activation, or null when none was granted.
        /// </summary>
        private MessageHintBase _Hint;
        private DynamicExpressionList _List;
        /// <summary>
        /// Default expression already stored for TypeName, or null; it decides whether Replace is
        /// shown and when Add is allowed.
        /// </summary>
        private DynamicExpression _Existing;
        private string _TypeName;
        /// <summary>
        /// Snapshot of the selection, compared by SelectionChanged so the insert buttons are
        /// refreshed only when the caret, the selection or the selected text has changed.
        /// </summary>
        private int _LastSelectionStart;
        private int _LastSelectionLength;
        private string _LastSelectedText;

        public AddDynamicExpression(DynamicExpressionList list, string typeName) : this()
        {
            // _List must be set before TypeName, because the setter looks up an existing
            // expression only when a list is present.
            _List = list;
            TypeName = typeName;
            // Set the buttons for whatever text the lookup loaded, without depending on the memo's
            // change event.
            UpdateAddButton();
            UpdateReplaceButton();
            btnExpression.Text = "{…}";
            UpdateInsertUI();
        }

        public AddDynamicExpression()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the hint above the form when it fits, otherwise below; e.g. Top 100 and hint height
        /// 60 give 100 - 60 - 20 = 20 &gt; 0, so it goes at (Left + 20, 20), while Top 50 gives -30
        /// and it goes at Bottom + 20.
        /// </summary>
        private Point GetHintLocation()
        {
            if (_Hint == null)
                return Point.Empty;

            if (Top - _Hint.Height - INT_HintVertAndHorzOffset > 0)
                return new Point(Left + INT_HintVertAndHorzOffset, Top - _Hint.Height - INT_HintVertAndHorzOffset);

            return new Point(Left + INT_HintVertAndHorzOffset, Bottom + INT_HintVertAndHorzOffset);
        }

        /// <summary>
        /// The text is reformatted with the current TypeName and a hint is requested anew on every
        /// call; if none is granted, nothing is shown and HideHint then does nothing.
        /// </summary>
        public void ShowHint()
        {
            bhCustomExpression.Text = string.Format(STR_BigHintText, TypeName);
            _Hint = CodeRushDC.BigHint.RequestHint(bhCustomExpression);
            if (_Hint == null)
                return;

            Point location = GetHintLocation();
            _Hint.ShowAt(location);
        }

        public void HideHint()
        {
            if (_Hint != null)
                _Hint.Hide();
        }

        /// <summary>
        /// The hint follows the form's activation: shown when the form is activated, hidden when it
        /// is deactivated.
        /// </summary>
        private void AddDynamicExpression_Activated(object sender, EventArgs e)
        {
            ShowHint();
        }

        private void AddDynamicExpression_Deactivate(object sender, EventArgs e)
        {
            HideHint();
        }

        private void memoEdit1_EditValueChanged(object sender, EventArgs e)
        {
            UpdateAddButton();
            UpdateReplaceButton();
        }

        private void btnReplace_Click(object sender, EventArgs e)
        {
            // Replace is visible only when _Existing was found; the stored expression is changed
            // in place and enabled again.
            _Existing.Template = Expression;
            _Existing.IsEnabled = true;
            DialogResult = DialogResult.OK;
        }

        private void btnAddNew_Click(object sender, EventArgs e)
        {
            // AddOrEnable receives the type name with the edited template.
            _List.AddOrEnable(TypeName, Expression);
            DialogResult = DialogResult.OK;
        }

        private void UpdateAddButton()
        {
            // Add is disabled for an empty template and for text equal to the existing template.
            if (string.IsNullOrEmpty(Expression) || _Existing != null && Expression == _Existing.Template)
                btnAddNew.Enabled = false;
            else
                btnAddNew.Enabled = true;
        }

        /// <summary>
        /// Replace is hidden when no expression was found, and enabled only once the text differs
        /// from the stored template.
        /// </summary>
        private void UpdateReplaceButton()
        {
            if (_Existing == null)
            {
                btnReplace.Visible = false;
                return;    
            }

            btnReplace.Visible = true;
            btnReplace.Enabled = _Existing.Template != Expression;
        }

        public string TypeName
        {
            get { return _TypeName; }
            private set
            {
                _TypeName = value;
                lblType.Text = string.Format(STR_CustomizeDisplayOfType, value);

                if (_List == null)
                    return;

                // Loading the found template, or an empty string, into the memo raises its change
                // event, which updates the buttons.
                _Existing = _List.FindDefaultExpression(value);
                if (_Existing != null)
                    Expression = _Existing.Template;
                else
                    Expression = string.Empty;
            }
        }

        public string Expression
        {
            get { return memoEdit1.Text; }
            private set { memoEdit1.Text = value; }
        }

        /// <summary>
        /// Horizontal offset from the form's left edge to the memo's text area; e.g. Width 450 and
        /// client width 434 give a 16-pixel border, so 10 + 8 + 2 = 20.
        /// </summary>
        public int DistanceToEditPoint
        {
            get
            {
                int borderWidth = Width - ClientRectangle.Width;
                return memoEdit1.Left + borderWidth/2 + 2;
            }
        }

        private void btnThis_Click(object sender, EventArgs e)
        {
            Insert("{this}");
        }

        private void btnOriginal_Click(object sender, EventArgs e)
        {
            Insert("{original}");
        }

        /// <summary>
        /// With no selection an empty pair is inserted and the -1 offset leaves the caret between
        /// the braces: at position 5 the caret ends at 5 + 2 - 1 = 6. With a selection the selected
        /// text is wrapped and the caret goes after the closing brace.
        /// </summary>
        private void btnExpression_Click(object sender, EventArgs e)
        {
            if (memoEdit1.SelectionLength == 0)
            {
                Insert("{}", -1);
                return;
            }

            Insert("{" + memoEdit1.SelectedText + "}", 0);
        }

        private void Insert(string textToInsert)
        {
            Insert(textToInsert, 0);
        }

        private void Insert(string textToInsert, int caretOffset)
        {
            // Read before the assignment below, because replacing SelectedText moves the caret;
            // the caret is then set to the end of the inserted text plus caretOffset.
            int selectionStart = memoEdit1.SelectionStart;

            // Insertion results in loss of focus.
            // This is a WinForms undocumented feature and will probably not be fixed ever: http://support.microsoft.com/kb/323516
            memoEdit1.SelectedText = textToInsert;
            GetInnerTextBox().Focus(); // Try to regain keyboard focus:

            memoEdit1.SelectionStart = selectionStart + textToInsert.Length + caretOffset;
            memoEdit1.SelectionLength = 0;
            memoEdit1.ScrollToCaret();

            GetInnerTextBox().Focus(); // Try to regain keyboard focus
        }

        // get read access to TextEdit inner TextBox:
        private TextBox GetInnerTextBox()
        {
            // Returns the first TextBox child of the memo, or null when it has none.
            foreach (var child in memoEdit1.Controls)
            {
                var asTextBox = child as TextBox;
                if (asTextBox != null)
                    return asTextBox;
            }
            return null;
        }

        private void memoEdit1_KeyDown(object sender, KeyEventArgs e)
        {
            if (SelectionChanged())
                UpdateInsertUI();
        }

        private void memoEdit1_KeyUp(object sender, KeyEventArgs e)
        {
            if (SelectionChanged())
                UpdateInsertUI();
        }

        private void memoEdit1_MouseDown(object sender, MouseEventArgs e)
        {
            if (SelectionChanged())
                UpdateInsertUI();
        }

        private void memoEdit1_MouseUp(object sender, MouseEventArgs e)
        {
            if (SelectionChanged())
                UpdateInsertUI();
        }

        /// <summary>
        /// All three values are compared, so typing that keeps the same start and length but
        /// changes the selected text still counts as a change.
        /// </summary>
        private bool SelectionChanged()
        {
            if (memoEdit1.SelectionStart == _LastSelectionStart &&
                memoEdit1.SelectionLength == _LastSelectionLength &&
                memoEdit1.SelectedText == _LastSelectedText)
            {
                return false;
            }

            _LastSelectionStart = memoEdit1.SelectionStart;
            _LastSelectionLength = memoEdit1.SelectionLength;
            _LastSelectedText = memoEdit1.SelectedText;
            return true;
        }

        /// <summary>
        /// Only the tooltip of btnOriginal changes here; its enabled state is left as it is.
        /// </summary>
        private void UpdateInsertUI()
        {
            // Are we selecting?
            if (memoEdit1.SelectionLength > 0)
            {
                btnExpression.ToolTip = "Turn selected text into expression";
                btnOriginal.ToolTip = "Replace selected text with text evaluated by VS debugger";
                btnThis.ToolTip = "Replace selected part of expression with explicit 'this' reference";

                // Selecting, nothing to slow us down, enable it:
                btnExpression.Enabled = true;
                btnThis.Enabled = true;
                return;
            }

            btnExpression.ToolTip = "Insert new expression at the caret position";
            btnOriginal.ToolTip = "Insert text evaluated by VS debugger at the caret position";
            btnThis.ToolTip = "Insert explicit 'this' reference at the caret position";
            
            // When DynamicExpressionHelper reports the caret inside an expression, the { } button
            // is disabled and {t} enabled; outside one, the reverse.
            bool isInsideExpression = DynamicExpressionHelper.IsInsideExpression(memoEdit1.Text, memoEdit1.SelectionStart);
            btnExpression.Enabled = !isInsideExpression;
            btnThis.Enabled = isInsideExpression;
        }
    }
}
