using System;
using System.Threading;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// A long operation run for a view: its cancellation, its progress, and the work it hands to
	/// the thread that owns the view.
	/// </summary>
	public interface IAsyncSession {
		CancellationToken Token { get; }
		AsyncProgressInfo ProgressInfo { get; set; }
		T Invoke<T>(Func<T> func);
	}
}
