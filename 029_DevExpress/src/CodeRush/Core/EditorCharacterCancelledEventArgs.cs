/*
 * Carries only the text view of a cancelled character, through the base editor arguments.
 */
namespace DevExpress.CodeRush.Core
{
    public class EditorCharacterCancelledEventArgs : EditorEventArgs
    {
        internal EditorCharacterCancelledEventArgs(TextView view)
            : base(view)
        {
        }
    }
}
