using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    //**** This event occur every time while we create, close or activate a window ****
    public class WindowEventArgs : EventArgs
    {
        private EnvDTE.Window _Window;

        /// <summary>
        /// The window is stored as given; no null check is made, so Window may be null.
        /// </summary>
        public WindowEventArgs(EnvDTE.Window aWindow)
        {
            _Window = aWindow;
        }


        public EnvDTE.Window Window
        {
            get { return _Window; }
        }
    }
}
