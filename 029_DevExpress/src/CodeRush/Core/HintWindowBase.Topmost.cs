namespace DevExpress.CodeRush.Core
{
    using System.Windows.Forms;

    public partial class HintWindowBase
    {
        /// <summary>
        /// True while the hint is up and no other active window of the program lies over it (the
        /// zoom windows keep themselves open while the cursor is over them and they are on top).
        /// </summary>
        protected bool IsTopmost
        {
            get
            {
                if (IsDisposed || !Visible)
                    return false;
                Form active = Form.ActiveForm;
                return TopMost || active == null || active == this || !active.Bounds.IntersectsWith(Bounds);
            }
        }
    }
}
