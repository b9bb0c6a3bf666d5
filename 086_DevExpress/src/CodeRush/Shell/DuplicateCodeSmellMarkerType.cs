/*
 * Describes the duplicate-code marker kind: a purple squiggly line in the classic palette, a
 * second line color taken from CRTextMarkerColors, identical canonical and display names, and
 * visual style 24. The error, warning, hint and design-issue marker types override the same
 * members the same way and differ only in names and colors.
 */
namespace DevExpress.CodeRush.Shell
{

    using DevExpress.CodeRush.TextMarkers;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class DuplicateCodeSmellMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "CR - Duplicate Code";
        }

        protected override string GetDisplayName()
        {
            return "CR - Duplicate Code";
        }

        protected override Color GetHiLineColor()
        {
            return CRTextMarkerColors.DuplicateCodeIssueColor;
        }

        protected override COLORINDEX GetLineColor()
        {
            return COLORINDEX.CI_PURPLE;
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
