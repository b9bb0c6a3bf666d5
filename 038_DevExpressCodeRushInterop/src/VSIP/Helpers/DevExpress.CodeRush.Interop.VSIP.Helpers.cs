/*
 * Declares void delegate signatures for editor notifications: marker-type changes, bare signals,
 * committed text changes, caret line moves, scroll-bar updates, buffer assignment and preference
 * changes.
 */
namespace DevExpress.CodeRush.Interop.VSIP.Helpers {
    
    
    public delegate void MarkerTypeEventHandler(int markerType);
    
    public delegate void SimpleHandler();
    
    public delegate void TextChangeCommittedEventhandler(vsChangeCommitGestureFlags flags, TextSpan changedSpan);
    
    public delegate void TextViewCaretLineChangeEventHandler(IVsTextView textView, int newLine, int oldLine);
    
    /// <summary>
    /// Describes one scroll bar's range, visible unit count and first visible unit.
    /// </summary>
    public delegate void TextViewChangeScrollInfoEventHandler(IVsTextView textView, DevExpress.CodeRush.Win32.ScrollBarConstants bar, int minUnit, int maxUnits, int visibleUnits, int firstVisibleUnit);
    
    public delegate void TextViewEventHandler(IVsTextView view);
    
    public delegate void TextViewSetBufferEventHandler(IVsTextView textView, IVsTextLines buffer);
    
    /// <summary>
    /// The four preference values arrive as raw nint values, not marshaled structures.
    /// </summary>
    public delegate void UserPreferencesEventHandler(nint VIEWPREFERENCES, nint FRAMEPREFERENCES, nint LANGPREFERENCES, nint colorPreferences);
}
