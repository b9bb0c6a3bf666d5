/*
 * Lets an adornment frame report the snapshot span it anchors to.
 */
using Microsoft.VisualStudio.Text;

namespace DevExpress.CodeRush.VisualStudio.Adornments
{
    interface IElementFrameWithSnapshotSpan
    {
        SnapshotSpan SnapshotSpan { get; }
    }
}
