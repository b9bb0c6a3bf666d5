/*
 * Declares an Underline subclass whose only constructor just calls the base constructor.
 */
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    class GlowUnderlinePainter : Underline
    {
        #region Constructor (1)

        public GlowUnderlinePainter()
            : base()
        {
        }
        #endregion Constructor 
    }
}
