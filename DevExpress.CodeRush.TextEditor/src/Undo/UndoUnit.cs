using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Undo {
	/// <summary>
	/// A step of the undo history written by a part: Execute undoes it, and ReverseUnit gives the step
	/// that redoes it (or null when it can't be redone). The IDE side of the unit (UnitObject) is made
	/// once, by the undo unit factory the IDE integration exports.
	/// </summary>
	public abstract class UndoUnit : IUndoUnit {
		IUndoUnitObject unitObject;

		/// <summary>The IDE integration's factory, set when the engine starts (see UndoUnitFactoryRegistration).</summary>
		public static IUndoUnitFactory Factory { get; set; }

		protected abstract string Description { get; }
		protected abstract void Execute();
		protected abstract UndoUnit ReverseUnit();

		public void OnExecute() {
			Execute();
		}
		public UndoUnit OnReverseUnit() {
			return ReverseUnit();
		}
		public string GetDescription() {
			return Description;
		}
		public IUndoUnitObject UnitObject {
			get {
				if (unitObject == null)
					unitObject = Factory?.CreateUndoUnitImplementer(this);
				return unitObject;
			}
		}
	}
}
