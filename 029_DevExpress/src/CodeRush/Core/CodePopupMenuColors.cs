/*
 * Supplies the color palette for the code popup menu by specializing SmartTagPopupMenuColors. One
 * shared object is created on first access through Instance. Its Light and Dark overrides each
 * build their ColorSet from the matching static factory once and reuse it afterwards.
 * GetSubGroupName reports a fixed subgroup name, and the static factories can also be called
 * directly, building a fresh ColorSet each time.
 */
using System.Drawing;
namespace DevExpress.CodeRush.Core
{
    public class CodePopupMenuColors : SmartTagPopupMenuColors
    {
        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static CodePopupMenuColors _Instance = null;
        /// <summary>
        /// Cached light palette, filled by the first read of Light so that later reads return the
        /// same object.
        /// </summary>
        private ColorSet _Light = null;
        /// <summary>
        /// Cached dark palette, filled by the first read of Dark.
        /// </summary>
        private ColorSet _Dark = null;
        /// <summary>
        /// Public constant so callers can use the same subgroup name that GetSubGroupName returns.
        /// </summary>
        public const string STR_SubGroupName = "Code";

        public static CodePopupMenuColors Instance
        {
            get
            {
                // Lazy creation: the object is built only on first access, and each later call
                // gets that same instance.
                if (_Instance == null)
                    _Instance = new CodePopupMenuColors();
                return _Instance;
            }
        }
        protected override string GetSubGroupName()
        {
            return STR_SubGroupName;
        }
        protected override SmartTagPopupMenuColors.ColorSet Light
        {
            get
            {
                if (_Light == null)
                    _Light = GetLightColorSet();
                return _Light;
            }
        }
        protected override SmartTagPopupMenuColors.ColorSet Dark
        {
            get
            {
                if (_Dark == null)
                    _Dark = GetDarkColorSet();
                return _Dark;
            }
        }

        /// <summary>
        /// Builds a new ColorSet on every call by setting each color field in an object
        /// initializer. Color.FromArgb with three arguments gives fully opaque colors with alpha
        /// 255.
        /// </summary>
        public static SmartTagPopupMenuColors.ColorSet GetLightColorSet()
        {
             ColorSet colors = new ColorSet
             {
                _MenuTextColor = Color.FromArgb(85, 95, 113),
                _MenuBackgroundColor = Color.FromArgb(249, 250, 251),
                _MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
                _MenuSelectedBackgroundColor = Color.FromArgb(118, 146, 194),
                _MenuSelectedBorderColor = Color.FromArgb(65, 89, 131),
                _MenuBorderRightOuterColor = Color.FromArgb(125, 162, 215),
                _MenuBorderRightInnerColor = Color.FromArgb(178, 201, 232),
                _MenuBorderLeftOuterColor = Color.FromArgb(195, 212, 240),
                _MenuBorderLeftInnerColor = Color.FromArgb(186, 205, 238),
                _MenuBorderTopColor = Color.FromArgb(186, 205, 238),
                _MenuBorderBottomColor = Color.FromArgb(200, 217, 242),
                _TitleTextColor = Color.FromArgb(159, 180, 211),
                _TitleActiveTextColor = Color.FromArgb(118, 146, 194),
                _TitleBackgroundColor = Color.FromArgb(233, 245, 255),
                _TitleActiveBackgroundColor = Color.FromArgb(241, 248, 255)
            };
            return colors;
        }
        /// <summary>
        /// Like GetLightColorSet, this allocates a new ColorSet per call; only the Dark property
        /// keeps the first result, in _Dark.
        /// </summary>
        public static SmartTagPopupMenuColors.ColorSet GetDarkColorSet()
        {
            ColorSet colors = new ColorSet
            {
                _MenuTextColor = Color.FromArgb(85, 95, 113),
                _MenuBackgroundColor = Color.FromArgb(249, 250, 251),
                _MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
                _MenuSelectedBackgroundColor = Color.FromArgb(118, 146, 194),
                _MenuSelectedBorderColor = Color.FromArgb(65, 89, 131),
                _MenuBorderRightOuterColor = Color.FromArgb(125, 162, 215),
                _MenuBorderRightInnerColor = Color.FromArgb(178, 201, 232),
                _MenuBorderLeftOuterColor = Color.FromArgb(195, 212, 240),
                _MenuBorderLeftInnerColor = Color.FromArgb(186, 205, 238),
                _MenuBorderTopColor = Color.FromArgb(186, 205, 238),
                _MenuBorderBottomColor = Color.FromArgb(200, 217, 242),
                _TitleTextColor = Color.FromArgb(159, 180, 211),
                _TitleActiveTextColor = Color.FromArgb(118, 146, 194),
                _TitleBackgroundColor = Color.FromArgb(233, 245, 255),
                _TitleActiveBackgroundColor = Color.FromArgb(241, 248, 255)
            };
            return colors;
        }
    }
}
