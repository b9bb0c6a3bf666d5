using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// A monitor of the engine (Export(typeof(IMonitor))): it watches a source of events outside the editor (a
	/// keyboard hook) from InitializeMonitor to FinalizeMonitor; Name tells the monitors apart.
	/// </summary>
	public interface IMonitor {
		string Name { get; }
		void InitializeMonitor();
		void FinalizeMonitor();
	}

	/// <summary>
	/// Base of the engine's monitors. Each one is also a startable part of the engine: the engine initializes
	/// it when it starts its parts and finalizes it when it stops them.
	/// </summary>
	[InheritedExport(typeof(IStartable))]
	public abstract class Monitor : IMonitor, IStartable {
		public abstract string Name { get; }
		public abstract void InitializeMonitor();
		public abstract void FinalizeMonitor();

		public virtual int Order => 0;
		void IStartable.Start() {
			InitializeMonitor();
		}
		void IStartable.Stop() {
			FinalizeMonitor();
		}
	}
}
