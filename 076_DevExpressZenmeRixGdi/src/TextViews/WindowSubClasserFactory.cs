/*
 * Chooses the subclasser type from a window's class name, either edit pane or text edit pane; any
 * other class gets null.
 */
using DevExpress.CodeRush.Win32;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal class WindowSubClasserFactory
    {
        private const string CLS_VsEditPane = "VsEditPane";
        private const string CLS_VsTextEditPane = "VsTextEditPane";

        /// <summary>
        /// The private constructor leaves GetNew as the only entry point.
        /// </summary>
        private WindowSubClasserFactory()
        { }

        public static WindowSubClasser GetNew(HWND handle)
        {
            if (handle.ClassName == CLS_VsEditPane)
                return new EditPaneSubClasser(handle);
            if (handle.ClassName == CLS_VsTextEditPane)
                return new TextEditPaneSubClasser(handle);
            return null;
        }
    }
}
