/*
 * Wraps the WPF application's dispatcher so callers can run work on the UI thread either
 * synchronously, blocking until it finishes, or queued. The "IfNeeded" variants compare the
 * calling thread with the dispatcher's thread to choose a path.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using DevExpress.CodeRush.Platform;
using System.Windows;
using System.Windows.Threading;
namespace DevExpress.CodeRush.VSFeatures
{
	[Export(typeof(IDispatcherService))]
	public class DispatcherService : IDispatcherService
	{
		public TResult Invoke<TResult>(Func<TResult> callback)
		{
			return Application.Current.Dispatcher.Invoke(callback);
		}
		public void Invoke(Action action)
		{
			Application.Current.Dispatcher.Invoke(action);
		}
		public void BeginInvoke(Action action)
		{
			Application.Current.Dispatcher.BeginInvoke(action);
		}
		public void InvokeInMainThreadIfNeeded(Action action)
		{
			// Runs the action inline when already on the UI thread, avoiding a dispatcher round
			// trip.
			if(Thread.CurrentThread != Application.Current.Dispatcher.Thread)
				Invoke(action);
			else
				action();
		}
		public void BeginInvokeInMainThreadIfNeeded(Action action)
		{
			// Both branches queue the action, so it never runs before this method returns, even on
			// the UI thread.
			if(Thread.CurrentThread != Application.Current.Dispatcher.Thread)
				BeginInvoke(action);
			else
				Application.Current.Dispatcher.InvokeAsync(action);
		}
		public DispatcherOperation InvokeAsync(Action action, DispatcherPriority priority)
		{
			return Application.Current.Dispatcher.InvokeAsync(action, priority);
		}
	}
}
