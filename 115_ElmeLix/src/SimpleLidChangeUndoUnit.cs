/*
 * A parent undo unit that adds nothing to its base except producing new units of its own type.
 */
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace ElmeLix
{
    class SimpleLidChangeUndoUnit : BaseLidChangeParentUnit
    {
        public SimpleLidChangeUndoUnit(LinkedIdentifiersPlugIn plugIn, string description)
            : base(plugIn, description)
        {
        }

        /// <summary>
        /// Each new unit reuses this unit's plug-in and takes only the caller's description.
        /// </summary>
        protected override IParentUndoUnit NewInstance(string description)
        {
            return new SimpleLidChangeUndoUnit(PlugIn, description);
        }
    }
}
