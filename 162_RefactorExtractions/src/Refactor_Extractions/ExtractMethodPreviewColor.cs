using System.Drawing;

namespace Refactor_Extractions
{

    /// <summary>
    /// Stores the colors used for hints in the Extract Method preview. Used as a singleton.
    /// </summary>
    public class ExtractMethodPreviewColor
    {
        /// <summary>
        /// Prevent external instantiation
        /// </summary>
        private ExtractMethodPreviewColor()
        {
        }

        /// <summary>
        /// The color of the underline emitted in the Extract Method preview for references.
        /// </summary>
        public static readonly Color ReferenceUnderline = Color.FromArgb(111, 67, 255);


        /// <summary>
        /// The color of the arrow emitted in the Extract Method preview for references.
        /// </summary>
        public static readonly Color ReferenceArrow = Color.FromArgb(143, 108, 254);

        /// <summary>
        /// The color of the underline emitted in the Extract Method preview for input arguments.
        /// </summary>
        public static readonly Color InputUnderline = Color.FromArgb(0, 120, 255);

        /// <summary>
        /// The color of the arrow emitted in the Extract Method preview for input arguments.
        /// </summary>
        public static readonly Color InputArrow = Color.FromArgb(83, 167, 253);

        /// <summary>
        /// The color of the underline emitted in the Extract Method preview for method returns.
        /// </summary>
        public static readonly Color ReturnUnderline = Color.FromArgb(5, 255, 64);

        /// <summary>
        /// The color of the arrow emitted in the Extract Method preview for method returns.
        /// </summary>
        public static readonly Color ReturnArrow = Color.FromArgb(116, 254, 152);

        /// <summary>
        /// The color of the underline emitted in the Extract Method preview for output arguments.
        /// </summary>
        public static readonly Color OutUnderline = Color.FromArgb(255, 64, 64);

        /// <summary>
        /// The color of the arrow emitted in the Extract Method preview for output arguments.
        /// </summary>
        public static readonly Color OutArrow = Color.FromArgb(254, 114, 113);

        /// <summary>
        /// The opacity used when rendering the colored underline in the Extract Method preview.
        /// </summary>
        public static readonly int UnderlineOpacity = 90;
    }
}
