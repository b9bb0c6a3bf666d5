/*
 * Disposable handle, created by NewCompoundAction calls, that is closed or aborted.
 */
using System;

namespace DevExpress.ZenmeRix.TextBuffers {
	public interface ICompoundAction : IDisposable {
		void Abort();
		void Close();
	}
}
