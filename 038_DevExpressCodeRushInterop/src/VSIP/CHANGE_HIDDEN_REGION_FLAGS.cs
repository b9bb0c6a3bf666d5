/*
 * Default is 0; setting chrNonUndoable gives 1.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    public enum CHANGE_HIDDEN_REGION_FLAGS
    {
        chrDefault = 0,
        chrNonUndoable = 1
    }
}
