/*
 * Describes the warning marker kind: a blue squiggly line, a line color from
 * CRTextMarkerColors.OnTheFlyWarningIssueColor, one text for both names, and visual style 24. It
 * shares the blue index and style with the hint kind, so only the names and the CRTextMarkerColors
 * entry set it apart.
 */
namespace DevExpress.CodeRush.Shell
{

    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class OnTheFlyWarningMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Warning";
        }

        protected override string GetDisplayName()
        {
            return "CR - Warning";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.OnTheFlyWarningIssueColor;
        }

        protected override COLORINDEX GetLineColor()
        {
            return COLORINDEX.CI_BLUE;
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
