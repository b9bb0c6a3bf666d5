/*
 * Describes the error marker kind: a red squiggly line in the classic palette, a line color from
 * CRTextMarkerColors.OnTheFlyErrorIssueColor, one text for both names, and visual style 24. No
 * other marker type in this folder uses the red index.
 */
namespace DevExpress.CodeRush.Shell
{
    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class OnTheFlyErrorMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Error";
        }

        protected override string GetDisplayName()
        {
            return "CR - Error";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.OnTheFlyErrorIssueColor;
        }

        protected override COLORINDEX GetLineColor()
        {
            return COLORINDEX.CI_RED;
        }

        protected override LINESTYLE GetLineStyle()
        {
            return LINESTYLE.LI_SQUIGGLY;
        }

        protected override uint GetVisualStyle()
        {
            return 24U;
        }
    }
}
