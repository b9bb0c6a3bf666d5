using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Engine {
	/// <summary>
	/// A plug-in of the engine: a component (its designer holds its actions) that the engine's
	/// composition finds and starts with the other startable parts, after its imports are
	/// satisfied, and stops when the engine stops.
	/// </summary>
	[InheritedExport(typeof(IStartable))]
	public class StandardPlugIn : Component, IStartable {
		public virtual int Order {
			get { return 0; }
		}

		public virtual void InitializePlugIn() {
		}
		public virtual void FinalizePlugIn() {
		}

		void IStartable.Start() {
			InitializePlugIn();
		}
		void IStartable.Stop() {
			FinalizePlugIn();
		}
	}
}
