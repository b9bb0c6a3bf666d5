/*
 * Reverse link of IUndoUnit: the object reports the unit that owns it.
 */
namespace DevExpress.CodeRush.Interop.OLE.Helpers
{
    public interface IUndoUnitObject
    {
        IUndoUnit Owner { get; }
    }
}
