/*
 * Tells a key press from a key release; by declaration order KeyDown is 0 and KeyUp is 1.
 */
namespace DevExpress.CodeRush.Win32.Structs
{
    public enum KeyEventType
    {
        KeyDown,
        KeyUp
    }
}
