/*
 * Describes the severe design-issue marker kind: a dark green squiggly line, a line color from
 * CRTextMarkerColors.SevereCodeSmellIssueColor, matching names and visual style 24. Light and
 * moderate kinds share its palette index and style, so only the names and the CRTextMarkerColors
 * entry distinguish the three.
 */
namespace DevExpress.CodeRush.Shell
{
    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class SevereCodeSmellMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Design Issue (severe)";
        }

        protected override string GetDisplayName()
        {
            return "CR - Design Issue (severe)";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.SevereCodeSmellIssueColor;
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
