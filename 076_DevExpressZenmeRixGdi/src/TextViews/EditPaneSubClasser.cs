/*
 * Hooks a window of the edit pane class; the base constructor rejects any handle whose class
 * differs from ClassName.
 */
using DevExpress.CodeRush.Win32;

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal sealed class EditPaneSubClasser : WindowSubClasser
    {
        private const string CLS_VsEditPane = "VsEditPane";

        public EditPaneSubClasser(HWND handle)
            : base(handle)
        { }

        protected override string ClassName
        {
            get { return CLS_VsEditPane; }
        }
    }
}
