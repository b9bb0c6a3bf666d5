using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Undo {
	/// <summary>Hands the exported undo unit factory to the undo units while the engine runs.</summary>
	[Export(typeof(IStartable))]
	class UndoUnitFactoryRegistration : IStartable {
		[Import(AllowDefault = true)]
		public IUndoUnitFactory UndoUnitFactory { get; set; }
		public int Order => 0;
		public void Start() {
			if (UndoUnitFactory != null)
				UndoUnit.Factory = UndoUnitFactory;
		}
		public void Stop() {
			if (UndoUnit.Factory == UndoUnitFactory)
				UndoUnit.Factory = null;
		}
	}
}
