/*
 * Tracks one COM event subscription by its cookie. Start asks the subclass to advise and keeps the
 * cookie it returns, Stop passes that cookie back to unadvise, and disposal stops a running sink.
 * Failures in either subclass call are logged, not thrown.
 */
namespace DevExpress.CodeRush.Interop{
	using System;
	using DevExpress.CodeRush.Diagnostics.Interop;
	using DevExpress.CodeRush.Common;

	[Obsolete("Descend from DevExpress.CodeRush.Interop.EventSink or DevExpress.CodeRush.Interop.ComEventSink.")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class ComEventSink : DisposableObject {
		#region Private vars
		/// <summary>
		/// Holding NO_COOKIE means the sink is not running, and IsRunning reads only this field.
		/// </summary>
		private uint _Cookie = NO_COOKIE;
		#endregion
		#region Protected consts
		protected const uint NO_COOKIE = uint.MaxValue;
		#endregion
		#region Protected abstract methods
		protected abstract uint AdviseEventSink();
		protected abstract void UnadviseEventSink (uint cookie);
		#endregion
		#region Protected overridden methods
		protected override void Dispose(bool disposing) {
			if (IsRunning)
				Stop();
		}
		#endregion
		#region Public non-virtual methods
		public void Start() {
			if (IsRunning)
				throw new InvalidOperationException("Cannot start COM event sink because it is already running.\r\nSink type: " + GetType().FullName);
			try {
				_Cookie = AdviseEventSink();
			}
			catch (Exception e) {
				Log.SendException(e);
				// A failed advise leaves the sink stopped, so Start can be called again.
				_Cookie = NO_COOKIE;
			}
		}
		public void Stop() {
			if (!IsRunning)
				throw new InvalidOperationException("Cannot stop COM event sink because it is not running.\r\nSink type: " + GetType().FullName);
			try {
				UnadviseEventSink(_Cookie);
			}
			catch (Exception e) {
				Log.SendException(e);
			}
			// This is reset even when unadvise throws, so the sink never stays marked running.
			_Cookie = NO_COOKIE;
		}
		#endregion
		#region Public properties
		public bool IsRunning { get { return _Cookie != NO_COOKIE; } }
		#endregion
	}
}
