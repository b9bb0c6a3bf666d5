/*
 * Carries only the text view whose editor mapping changed, through the base editor arguments.
 */
namespace DevExpress.CodeRush.Core
{
    public class EditorMappingChangedEventArgs : EditorEventArgs
    {
        internal EditorMappingChangedEventArgs()
            : base()
        {
        }

        internal EditorMappingChangedEventArgs(TextView view)
            : base(view)
        {
        }
    }
}
