/*
 * Collects a header text and image, a two-column header table and a list of action links, and
 * flattens them into controls for display: the table first, then a newly built header label, then
 * each link in order. GetControls gives all of them one shared font and indents the links by the
 * widest image found, so the link texts line up with the header text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.CodeRush.Core
{
    public class ActionLinksWithHeader : IActionControls
    {
        private string _Header;
        private List<ActionLink> _Links;
        private object _TargetObject;
        private Image _HeaderImage;
        private TwoColumnTable _TwoColumnTable;
	
	    public ActionLinksWithHeader(string header) : this(header, null, null)
	    {}

        public ActionLinksWithHeader(string header, object targetObject, Image headerImage)
        {
            _Links = new List<ActionLink>();
            _TwoColumnTable = new TwoColumnTable();
            _Header = header;
            _TargetObject = targetObject;
            _HeaderImage = headerImage;
        }

        public void AddHeaderRow(string leftText, string rightText)
        {
            HeaderTable.AddRow(leftText, rightText);
        }

        public void AddHeaderRow(ActionHeaderRowInfo row)
        {
            HeaderTable.AddRow(row);
        }

        public void AddHeaderRow(Control leftControl, Control rightControl)
        {
            HeaderTable.AddRow(leftControl, rightControl);
        }

        public void AddActionLink(ActionLink link)
        {
            // A null link is ignored rather than stored, so this method never adds a null entry
            // for GetControls to meet.
            if (link == null)
                return;
            Links.Add(link);
        }

        public object TargetObject
        {
            get { return _TargetObject; }
            set { _TargetObject = value; }
        }

        public TwoColumnTable HeaderTable
        {
            get { return _TwoColumnTable; }
        }

        public List<ActionLink> Links
        {
            get { return _Links; }
        }


        public IEnumerable<Control> GetControls()
        {
            List<Control> result = new List<Control>();
            result.Add(HeaderTable);

            Font font = new Font("Arial", 9);
            int maxImageWidth = 0;
            foreach (Control control in HeaderTable.Controls)
            {
                control.Font = font;

                ZenmeRixLabel headerEditor = control as ZenmeRixLabel;
                // The widest header image found sets the width.
                if (headerEditor != null && headerEditor.Image != null)
                    maxImageWidth = Math.Max(headerEditor.Image.Width, maxImageWidth);
            }

            ZenmeRixLabel headerLabel = new ZenmeRixLabel();
            headerLabel.Font = font;
            headerLabel.Text = _Header;
            headerLabel.Image = _HeaderImage;
            headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // A header image can widen the indent for the links; without one, the header label
            // itself is indented by the widest table image. Table images 16 and 24 pixels wide
            // with no header image give the label a left margin of 24 and the links 24, while a
            // 32-pixel header image gives the links 32.
            if (_HeaderImage != null)
                maxImageWidth = Math.Max(_HeaderImage.Width, maxImageWidth);
            else
                headerLabel.Margin = new Padding(maxImageWidth, 0, 0, 0);
            result.Add(headerLabel);

            foreach (ActionLink link in Links)
            {
                link.Font = font;
                // Each call reassigns font and margin on the same link objects, so a later call
                // overrides the values set by an earlier one.
                link.Margin = new Padding(maxImageWidth, 5, 0, 0);
                result.Add(link);
            }

            return result;
        }
    }
}
