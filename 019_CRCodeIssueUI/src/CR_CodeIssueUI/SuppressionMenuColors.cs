/*
 * Supplies the colors for the "Suppress Issue" smart-tag popup menu group through one shared,
 * lazily created instance. It overrides the subgroup name and the Light and Dark color sets of
 * SmartTagPopupMenuColors. Each set is built on its first read and kept in a field, so later reads
 * return the same object. The public static builders make a fresh set on every call.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    internal class SuppressionMenuColors : SmartTagPopupMenuColors
    {
        #region Static area

        /// <summary>
        /// Null until Instance is first read; after that it holds the one shared object for the
        /// rest of the process.
        /// </summary>
        private static SuppressionMenuColors _Instance;

        public static SuppressionMenuColors Instance
        {
            get
            {
                // Only the first read constructs the object; every later read returns the stored
                // one.
                if (_Instance == null)
                    _Instance = new SuppressionMenuColors();
                return _Instance;
            }
        }

        /// <summary>
        /// Public constant, so other code can match the same name that GetSubGroupName reports.
        /// </summary>
        public const string STR_SubGroupName = "Suppress Issue";

        #endregion

        protected override string GetSubGroupName()
        {
            return STR_SubGroupName;
        }

        #region Light ColorSet

        /// <summary>
        /// Null until Light is first read, then reused.
        /// </summary>
        ColorSet _Light;
        protected override ColorSet Light
        {
            get
            {
                if (_Light == null)
                    _Light = GetLightColorSet();
                return _Light;
            }
        }

        /// <summary>
        /// Returns a new ColorSet on each call, while the Light property calls it once and caches
        /// the result.
        /// </summary>
        public static ColorSet GetLightColorSet()
        {
            // The three-argument Color.FromArgb leaves alpha at 255, so every color here is fully
            // opaque.
            return new ColorSet()
            {
                _MenuTextColor = Color.FromArgb(113, 85, 85),
                _MenuBackgroundColor = Color.FromArgb(250, 248, 248),
                _MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
                _MenuSelectedBackgroundColor = Color.FromArgb(191, 111, 112),
                _MenuSelectedBorderColor = Color.FromArgb(122, 60, 61),
                _MenuBorderRightOuterColor = Color.FromArgb(226, 158, 160),
                _MenuBorderRightInnerColor = Color.FromArgb(236, 188, 189),
                _MenuBorderLeftOuterColor = Color.FromArgb(242, 204, 205),
                _MenuBorderLeftInnerColor = Color.FromArgb(241, 197, 198),
                _MenuBorderTopColor = Color.FromArgb(233, 167, 168),
                _MenuBorderBottomColor = Color.FromArgb(243, 199, 200),
                _TitleTextColor = Color.FromArgb(213, 157, 159),
                _TitleActiveTextColor = Color.FromArgb(196, 124, 125),
                _TitleBackgroundColor = Color.FromArgb(255, 233, 237),
                _TitleActiveBackgroundColor = Color.FromArgb(255, 241, 243)
            };
        }

        #endregion

        #region Dark ColorSet

        /// <summary>
        /// Null until Dark is first read, then reused.
        /// </summary>
        ColorSet _Dark;
        protected override ColorSet Dark
        {
            get
            {
                if (_Dark == null)
                    _Dark = GetDarkColorSet();
                return _Dark;
            }
        }

        /// <summary>
        /// Returns a new ColorSet on each call, while the Dark property calls it once and caches
        /// the result.
        /// </summary>
        public static ColorSet GetDarkColorSet()
        {
            return new ColorSet()
            {
                _MenuTextColor = Color.FromArgb(113, 85, 85),
                _MenuBackgroundColor = Color.FromArgb(250, 248, 248),
                _MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
                _MenuSelectedBackgroundColor = Color.FromArgb(191, 111, 112),
                _MenuSelectedBorderColor = Color.FromArgb(122, 60, 61),
                _MenuBorderRightOuterColor = Color.FromArgb(226, 158, 160),
                _MenuBorderRightInnerColor = Color.FromArgb(236, 188, 189),
                _MenuBorderLeftOuterColor = Color.FromArgb(242, 204, 205),
                _MenuBorderLeftInnerColor = Color.FromArgb(241, 197, 198),
                _MenuBorderTopColor = Color.FromArgb(233, 167, 168),
                _MenuBorderBottomColor = Color.FromArgb(243, 199, 200),
                _TitleTextColor = Color.FromArgb(213, 157, 159),
                _TitleActiveTextColor = Color.FromArgb(196, 124, 125),
                _TitleBackgroundColor = Color.FromArgb(255, 233, 237),
                _TitleActiveBackgroundColor = Color.FromArgb(255, 241, 243)
            };
        }

        #endregion
    }
}
