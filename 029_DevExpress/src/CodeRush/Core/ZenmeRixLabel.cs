using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A label of the action hints: its text, with its image (when it has one) to the left of it.
    /// </summary>
    public class ZenmeRixLabel : Label
    {
        public ZenmeRixLabel()
        {
            AutoSize = true;
            ImageAlign = ContentAlignment.MiddleLeft;
            TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// The text starts after the image.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                base.Image = value;
                Padding = new Padding(value == null ? 0 : value.Width + 2, Padding.Top, Padding.Right, Padding.Bottom);
            }
        }
    }
}
