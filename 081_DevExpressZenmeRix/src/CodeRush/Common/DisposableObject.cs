namespace DevExpress.CodeRush.Common {
	using System;

	/// <summary>
	/// Base of objects that free resources: Dispose() and the finalizer both end in
	/// Dispose(bool), with disposing true only for an explicit Dispose.
	/// </summary>
	public abstract class DisposableObject : IDisposable {
		bool _IsDisposing;
		bool _IsDisposed;
		~DisposableObject() {
			Dispose(false);
		}
		/// <summary>
		/// IsDisposing is true while Dispose runs, IsDisposed once it has run.
		/// </summary>
		public void Dispose() {
			_IsDisposing = true;
			try {
				Dispose(true);
			} finally {
				_IsDisposing = false;
				_IsDisposed = true;
			}
			GC.SuppressFinalize(this);
		}
		public bool IsDisposing {
			get { return _IsDisposing; }
		}
		public bool IsDisposed {
			get { return _IsDisposed; }
		}
		protected virtual void Dispose(bool disposing) {
		}
	}
}
