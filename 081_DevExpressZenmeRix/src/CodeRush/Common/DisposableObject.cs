namespace DevExpress.CodeRush.Common {
	using System;

	/// <summary>
	/// Base of objects that free resources: Dispose() and the finalizer both end in
	/// Dispose(bool), with disposing true only for an explicit Dispose.
	/// </summary>
	public abstract class DisposableObject : IDisposable {
		~DisposableObject() {
			Dispose(false);
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing) {
		}
	}
}
