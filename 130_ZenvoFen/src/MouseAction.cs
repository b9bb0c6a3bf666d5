namespace ZenvoFen
{
    /// <summary>
    /// Defines an enumerated type for a mouse operation.
    /// </summary>
    public enum MouseAction
    {
        /// <summary>
        /// Indicates the left mouse button was pressed.
        /// </summary>
        LeftClick,

        /// <summary>
        /// Indicates the middle mouse button was pressed.
        /// </summary>
        MiddleClick,

        /// <summary>
        /// Indicates the right mouse button was pressed.
        /// </summary>
        RightClick, 

        /// <summary>
        /// Indicates the mouse wheel was spun up.
        /// </summary>
        WheelUp,
        
        /// <summary>
        /// Indicates the mouse wheel was spun down.
        /// </summary>
        WheelDown,
        
        /// <summary>
        /// Indicates the mouse's "Browse Forward" button was pressed.
        /// </summary>
        BrowseForward,

        /// <summary>
        /// Indicates the mouse's "Browse Back" button was pressed.
        /// </summary>
        BrowseBack
    }
}
