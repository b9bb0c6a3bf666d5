/*
 * Mirrors the Win32 window placement record.
 */
namespace DevExpress.CodeRush.Win32.Structs
{
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// Callers must set length to the marshaled size of this struct before passing it to the
        /// placement calls.
        /// </summary>
        public int length;
        public WindowPlacementFlags flags;
        public ShowWindowCommand showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        /// <summary>
        /// The restored-window bounds, used when the window is neither minimized nor maximized.
        /// </summary>
        public RECT rcNormalPosition;

    }
}
