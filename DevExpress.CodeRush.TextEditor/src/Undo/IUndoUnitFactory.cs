using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Undo {
	/// <summary>Makes the IDE side of the engine's undo units and primitives (exported by the IDE integration).</summary>
	public interface IUndoUnitFactory {
		IUndoUnitObject CreateUndoUnitImplementer(UndoUnit owner);
		object CreateUndoPrimitiveImplementer(UndoPrimitive owner);
	}
}
