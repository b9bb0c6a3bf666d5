/*
 * Describes the hint marker kind: a blue squiggly line, a line color from
 * CRTextMarkerColors.OnTheFlyHintIssueColor, one text for both names, and visual style 24. The
 * warning kind uses the same blue index and style, so only the names and the CRTextMarkerColors
 * entry tell them apart.
 */
namespace DevExpress.CodeRush.Shell
{

    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class OnTheFlyHintMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Hint";
        }

        protected override string GetDisplayName()
        {
            return "CR - Hint";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.OnTheFlyHintIssueColor;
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
