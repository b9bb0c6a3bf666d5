/*
 * Defines an engine that can be cancelled, suspended and resumed, and reports its state.
 */
using Extensibility;

namespace DevExpress.CodeRush.Core {
	public interface IIntellassistEngine {
		void Cancel();
		void Suspend();
		void Resume();

		bool Active { get; }
		bool Suspended { get; }
	}
}
