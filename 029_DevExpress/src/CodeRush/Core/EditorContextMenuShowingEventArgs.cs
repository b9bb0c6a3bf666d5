/*
 * Holds only the text view for a context menu about to show. Each constructor clears through the
 * base and then sets the view.
 */
namespace DevExpress.CodeRush.Core
{
    public class EditorContextMenuShowingEventArgs : EditorEventArgs
    {
        internal EditorContextMenuShowingEventArgs()
            : base()
        {
            SetValues(null);
        }

        internal EditorContextMenuShowingEventArgs(TextView view)
            : base()
        {
            SetValues(view);
        }
    }
}
