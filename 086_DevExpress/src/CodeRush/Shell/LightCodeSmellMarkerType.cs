/*
 * Describes the light design-issue marker kind: a dark green squiggly line, a line color from
 * CRTextMarkerColors.LightCodeSmellIssueColor, matching names and visual style 24. The moderate
 * and severe kinds use the same palette index and style, so only the names and the
 * CRTextMarkerColors entry tell the three apart.
 */
namespace DevExpress.CodeRush.Shell
{
    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class LightCodeSmellMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Design Issue (light)";
        }

        protected override string GetDisplayName()
        {
            return "CR - Design Issue (light)";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.LightCodeSmellIssueColor;
        }

        protected override COLORINDEX GetLineColor()
        {
            return COLORINDEX.CI_DARKGREEN;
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
