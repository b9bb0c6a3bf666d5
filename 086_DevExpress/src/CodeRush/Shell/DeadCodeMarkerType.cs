/*
 * Describes the dead-code marker kind: one fixed text for both names, a light gray foreground,
 * priority 100, and a visual style chosen by IsVisible. The hidden style 128 is the same bit that
 * TextMarker.Hide sets and Show clears on a live marker.
 */
namespace DevExpress.CodeRush.Shell
{
    using DevExpress.CodeRush.Shell;
    using DevExpress.Refactor.Shell;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Drawing;

    public class DeadCodeMarkerType : MarkerType
    {
        protected override string GetCanonoicalName()
        {
            return "Dead Code";
        }

        protected override string GetDisplayName()
        {
            return "Dead Code";
        }

        protected override COLORINDEX GetForegroundColor()
        {
            return COLORINDEX.CI_LIGHTGRAY;
        }

        protected override Color GetHiForegroundColor()
        {
            return Color.FromArgb(160, 160, 160);
        }

        protected override int GetPriorityIndex()
        {
            return 100;
        }

        /// <summary>
        /// 18 and 128 share no bits (binary 10010 against 10000000), so the hidden style replaces
        /// every visible bit rather than adding one to them.
        /// </summary>
        protected override uint GetVisualStyle()
        {
            if (this.IsVisible)
            {
                return 18U;
            }
            return 128U;
        }

        /// <summary>
        /// Defaults to false, so a new instance reports the hidden style 128 until this is set.
        /// </summary>
        public bool IsVisible { get; set; }
    }
}
