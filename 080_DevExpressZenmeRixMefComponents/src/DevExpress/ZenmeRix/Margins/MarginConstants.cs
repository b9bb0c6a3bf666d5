/*
 * Compile-time string constants that name margins, their containers and a corner element, plus two
 * role strings. Because they are const, the values are copied into every caller at compile time,
 * so a changed string reaches those callers only after they are rebuilt.
 */
namespace DevExpress.ZenmeRix.Margins {

    public static class MarginConstants {
        public const string Code = "code";
        public const string Interactive = "interactive";
        public const string WpfHorizontalScrollbar = "WpfHorizontalScrollbar";
        public const string WpfVerticalScrollbar = "Wpf Vertical Scrollbar";
        /// <summary>
        /// The four margin names and the four container names pair up by side, and each container
        /// name is the margin name with "Container" appended.
        /// </summary>
        public const string STR_LeftMarginName = "CR_LeftMargin";
        public const string STR_RightMarginName = "CR_RightMargin";
        public const string STR_BottomMarginName = "CR_BottomMargin";
        public const string STR_TopMarginName = "CR_TopMargin";
        public const string STR_LeftMarginContainerName = "CR_LeftMarginContainer";
        public const string STR_RightMarginContainerName = "CR_RightMarginContainer";
        public const string STR_BottomMarginContainerName = "CR_BottomMarginContainer";
        public const string STR_TopMarginContainerName = "CR_TopMarginContainer";
        public const string STR_RightBottomCornerText = "CR_RightBottomCorner";
    }

}
