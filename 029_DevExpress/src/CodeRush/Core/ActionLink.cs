/*
 * Turns a label into a hyperlink-style action. Moving the mouse over the text rectangle sets
 * Selected, and each change of Selected raises ShowPreview or HidePreview and repaints. Painting
 * picks the link color or the selected color and draws one underline, or two while selected. A
 * click runs ExecuteAction, which clears the selection first and then raises Execute. Exceptions
 * from handlers of all three events are logged and swallowed, so a failing subscriber does not
 * propagate out of the control.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.CodeRush.Diagnostics.Messages;

namespace DevExpress.CodeRush.Core
{
    public class ActionLink : LabelControl 
    {
        Color _SelectedForeColor;
        Color _LinkColor;
        bool _Selected;

        public ActionLink(string description)
            : this(null, description)
        {
        }

        public ActionLink(object targetObject, string description)
        {
            // The target object is kept in the control's Tag, so TargetObject and Tag are one
            // value.
            TargetObject = targetObject;
            Text = description;
            SetDefaultValues();
 
        }

        void SetDefaultValues()
        {
            AutoSize = true;
            Padding = new Padding(0, 0, 0, 1);
            Margin = new Padding(3);
            
            Appearance.ImageAlign = ContentAlignment.TopLeft;
            ImageAlignToText = ImageAlignToText.LeftTop;
            AutoSizeMode = LabelAutoSizeMode.Vertical;

            _LinkColor = Color.FromArgb(131, 133, 235);
            _SelectedForeColor = Color.FromArgb(55, 55, 241);

            Font = new Font("Arial", 9);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // ForeColor is set before base painting so the text and the underline pen share the
            // current state's color.
            ForeColor = Selected ? SelectedForeColor : LinkColor;
            base.OnPaint(e);
            using (Pen pen = new Pen(ForeColor))
            {
                int x1 = ViewInfo.TextRect.Left;
                // The underline sits 2 pixels above the text bottom, and while selected a second
                // line is drawn at the bottom itself; a TextRect bottom of 20 gives lines at y 18
                // and y 20.
                int y = ViewInfo.TextRect.Bottom - 2;
                int x2 = ViewInfo.TextRect.Right;
                e.Graphics.DrawLine(pen, x1, y, x2, y);
                if (Selected)
                    e.Graphics.DrawLine(pen, x1, y + 2, x2, y + 2);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Selected = false;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only the text rectangle counts, so hovering over padding or the image clears
            // Selected just as leaving the control does.
            Selected = ViewInfo.TextRect.Contains(e.Location);
            base.OnMouseMove(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // base.OnClick is not called; the click is handled by ExecuteAction alone.
            ExecuteAction();
        }

        public virtual void ShowActionPreview()
        {
            Cursor = Cursors.Hand;
            if (ShowPreview != null)
            {
                try
                {
                    ShowPreview(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }
        }

        public virtual void HideActionPreview()
        {
            Cursor = Cursors.Default;
            if (HidePreview != null)
            {
                try
                {
                    HidePreview(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }
        }

        public virtual void ExecuteAction()
        {
            // Clearing Selected first raises HidePreview and restores the default cursor before
            // any Execute handler runs.
            Selected = false;
            if (Execute != null)
            {
                try
                {
                    Execute(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }
        }

        public string Description
        {
            get { return Text; }
        }

        public object TargetObject
        {
            get { return Tag; }
            set { Tag = value; }
        }

        public Color SelectedForeColor
        {
            get { return _SelectedForeColor; }
            set { _SelectedForeColor = value; }
        }

        public Color LinkColor
        {
            get { return _LinkColor; }
            set { _LinkColor = value; }
        }

        public string ToolTipText
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                // The equality guard keeps repeated mouse moves from raising the preview events
                // again and from repainting.
                if (_Selected == value)
                    return;
                _Selected = value;
                if (_Selected)
                    ShowActionPreview();
                else
                    HideActionPreview();
                // Repaints so OnPaint applies the color and underline count of the new state.
                Invalidate();
            }
        }

        public Image Image
        {
            get { return Appearance.Image; }
            set { Appearance.Image = value; }
        }

        public event EventHandler HidePreview;
        public event EventHandler ShowPreview;
        public event EventHandler Execute;
    }
}
