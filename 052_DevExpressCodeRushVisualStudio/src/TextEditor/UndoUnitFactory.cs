/*
 * Exported through MEF as the IUndoUnitFactory that wraps each owner: undo units get an OLE
 * implementer, which throws on a null owner, and undo primitives get an editor implementer, which
 * accepts null.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Foundation.Undo;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	[Export(typeof(IUndoUnitFactory))]
	class UndoUnitFactory : IUndoUnitFactory
	{
		#region IUndoUnitFactory Members
		public IUndoUnitObject CreateUndoUnitImplementer(UndoUnit owner)
		{
			return new MsOleUndoUnitImpl(owner);
		}
		public object CreateUndoPrimitiveImplementer(UndoPrimitive owner)
		{
			return new UndoPrimitiveImpl(owner);
		}
		#endregion
	}
}
