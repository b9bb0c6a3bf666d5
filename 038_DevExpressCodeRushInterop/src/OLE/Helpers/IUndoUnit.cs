/*
 * Pairs with IUndoUnitObject: a unit exposes its object, which points back to it.
 */
namespace DevExpress.CodeRush.Interop.OLE.Helpers
{
    public interface IUndoUnit
    {
        IUndoUnitObject UnitObject { get; }
    }
}
