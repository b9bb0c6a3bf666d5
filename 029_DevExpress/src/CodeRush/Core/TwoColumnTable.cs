using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The header rows of an action hint: a two-column table that grows one row per AddRow, the
    /// name on the left (with its image) and the value on the right.
    /// </summary>
    public class TwoColumnTable : TableLayoutPanel
    {
        public TwoColumnTable()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ColumnCount = 2;
            ColumnStyles.Add(new ColumnStyle());
            ColumnStyles.Add(new ColumnStyle());
        }

        public void AddRow(string leftText, string rightText)
        {
            AddRow(new ActionHeaderRowInfo(leftText, rightText));
        }

        public void AddRow(ActionHeaderRowInfo row)
        {
            if (row == null)
                return;
            ZenmeRixLabel left = new ZenmeRixLabel();
            left.Text = row.LeftSide;
            if (row.HasLeftImage)
                left.Image = row.LeftImage;
            ZenmeRixLabel right = new ZenmeRixLabel();
            right.Text = row.RighSide;
            AddRow(left, right);
        }

        /// <summary>
        /// Either control may be null, which leaves its cell empty.
        /// </summary>
        public void AddRow(Control leftControl, Control rightControl)
        {
            int row = RowCount;
            RowStyles.Add(new System.Windows.Forms.RowStyle());
            if (leftControl != null)
                Controls.Add(leftControl, 0, row);
            if (rightControl != null)
                Controls.Add(rightControl, 1, row);
            RowCount = row + 1;
        }
    }
}
