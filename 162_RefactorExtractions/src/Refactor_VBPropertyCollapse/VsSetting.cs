/*
 * Static copies of the keyword and plain-text font and color settings, null until PrepareToPaint
 * refreshes them.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_VBPropertyCollapse
{
    class VsSetting
    {
        internal static FontAndColorSetting Keyword, PlainText;
        internal static void PrepareToPaint()
        {
            Keyword = CodeRush.VSSettings.Keyword;
            PlainText = CodeRush.VSSettings.PlainText;
        }
    }
}
