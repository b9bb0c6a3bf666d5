/*
 * Adds nothing to the base paint arguments, and its internal constructors mean only this assembly
 * creates it.
 */
namespace DevExpress.CodeRush.Core
{
    public class CreateTileEventArgs : BaseEditorPaintEventArgs
    {
        internal CreateTileEventArgs()
            : base()
        {
        }
        internal CreateTileEventArgs(TextView textView)
            : base(textView)
        {
        }
    }
}
