/*
 * Declares an internal contract that exposes a SynchronizationContext.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.IntelliRush.Core {
	interface ISynchronizationContextProvider {
		SynchronizationContext SynchronizationContext { get; }
	}
}
