/*
 * Runs a form container on a thread of its own with a message loop, and lets other threads run
 * delegates on it. That thread creates the container by reflection, publishes its
 * SynchronizationContext in the shared SyncInfo, runs any callbacks queued before that, then
 * starts Application.Run. InvokeCallback posts or sends through the published context, or queues
 * the call while the context does not exist yet; synchronous calls wait for the context instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.Threading;

namespace DX_ProgressEngine
{
	public class WindowBox : IDisposable
	{
		const string STR_WindowBoxThread = "Window Box thread";

		Thread _WindowThread;

		Type _WindowContainerType;
		object[] _ConstructorArgs;
		/// <summary>
		/// One delegate to CallBackSender, reused for every post, send and queued entry.
		/// </summary>
		SendOrPostCallback _CallBackSender;

		IFormContainer _ContainerObject;


		/// <summary>
		/// Shared by callers and the window thread, and also the object they lock on.
		/// </summary>
		SyncInfo _SyncInfo;

		/// <summary>
		/// The thread starts at once; args are passed to the container type's constructor.
		/// </summary>
		public WindowBox(Type containerType, params object[] args)
		{
			if (containerType == null)
			{
				throw new ArgumentNullException("containerType", "containerType is null.");
			}

			// Looks up the interface by name, ignoring case.
			if (containerType.GetInterface(typeof(IFormContainer).Name, true) == null)
			{
				throw new ArgumentException(
					"The containerType is not implement type IFormContainer.");
			}

			_WindowContainerType = containerType;
			_ConstructorArgs = args;
			_CallBackSender = CallBackSender;

			StartThread();
		}

		#region IDisposable Members

		public virtual void Dispose()
		{
			if (_WindowThread != null && _WindowThread.IsAlive)
			{
				_WindowThread.Abort();
			}

			_WindowThread = null;
			_SyncInfo = null;
			_ContainerObject = null;
		}

		#endregion

		/// <summary>
		/// A synchronous call polls every 50 ms until the context exists or the thread has ended.
		/// An asynchronous call is posted, or queued if there is no context yet; a dead thread
		/// drops the call.
		/// </summary>
		public void InvokeCallback(Delegate method, bool synchronous, params object[] args)
		{
			bool needInvoke = false;
			needInvoke = GetWaitContext(synchronous);

			while (needInvoke)
			{
				Thread.Sleep(50);
				needInvoke = GetWaitContext(synchronous);
			}

			SynchronizationContext sendContext = null;
			InvokeCallbackEntry entry = null;

			lock (_SyncInfo)
			{
				if (!_WindowThread.IsAlive)
					return;
				
				entry = new InvokeCallbackEntry(method, args, false, (ExecutionContext)null);
				
				if (synchronous && _SyncInfo.SynchronizationContext != null)
				{
					sendContext = _SyncInfo.SynchronizationContext;
				}
				else if (_SyncInfo.SynchronizationContext != null)
				{
					_SyncInfo.SynchronizationContext.Post(_CallBackSender, entry);
				} 
				else 
				{
					_SyncInfo.CallbackQueue.Enqueue(entry);
				}
			}

			// Send blocks until the callback finishes, so it runs after the lock is released and
			// other callers are not held up meanwhile.
			if (sendContext != null)
			{
				sendContext.Send(_CallBackSender, entry);
			}
		}

		/// <summary>
		/// Exceptions are stored on the entry and logged rather than rethrown, so Send returns
		/// normally even when the delegate fails.
		/// </summary>
		void CallBackSender(object state)
		{
			InvokeCallbackEntry entry = state as InvokeCallbackEntry;

			if (entry == null || entry.m_Method == null)
				return;

			try
			{
				entry.m_Method.DynamicInvoke(entry.m_Args);
			}
			catch (Exception ex)
			{
				entry.m_Exception = ex;
				Log.SendException(string.Format("Exception in {0}", STR_WindowBoxThread), ex);
			}
		}

		/// <summary>
		/// True only while the thread is alive, the call is synchronous and no context has been
		/// published.
		/// </summary>
		bool GetWaitContext(bool synchronous)
		{
			bool needInvoke = false;

			lock (_SyncInfo)
			{
				if (!_WindowThread.IsAlive)
					return needInvoke;
				
				needInvoke = synchronous && _SyncInfo.SynchronizationContext == null;
			}

			return needInvoke;
		}

		protected virtual void StartThread()
		{
			_SyncInfo = new SyncInfo();
			_WindowThread = new Thread(MainThreadMethod);

			_WindowThread.Name = STR_WindowBoxThread;
			_WindowThread.Start();
		}

		protected IFormContainer ContainerObject
		{
			get { return _ContainerObject; }
		}

		protected SyncInfo SyncInfo
		{
			get { return _SyncInfo; }
		}

		void MainThreadMethod()
		{
			if (_WindowContainerType == null || _SyncInfo == null)
				return;

			try
			{
				_ContainerObject = Activator.CreateInstance(_WindowContainerType, _ConstructorArgs) as IFormContainer;
				
				if (_ContainerObject == null)
				{
					Log.SendError(string.Format("Type {0} is not implement type IFormContainer",_WindowContainerType.Name));
					return;
				}

				// Once this is set, callers post or send directly instead of adding to the queue.
				_SyncInfo.SynchronizationContext = _ContainerObject.SynchronizationContext;
				
				Queue<InvokeCallbackEntry> callbackQueue = _SyncInfo.CallbackQueue;
				if (callbackQueue != null)
				{
					ProcessCallbacks(callbackQueue);
				}

				// If the form was disposed during the queued callbacks, no message loop is run and
				// the thread ends.
				if (!_ContainerObject.Form.IsDisposed)
				{
					Application.Run(_ContainerObject.Form);
				}
			}
			catch (ThreadAbortException)
			{
				// The thread ends quietly when Dispose aborts it.
				return;
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception in {0}", STR_WindowBoxThread), ex);
			}
		}

		void ProcessCallbacks(Queue<InvokeCallbackEntry> invokeCallbackList)
		{
			while (invokeCallbackList.Count > 0)
			{
				InvokeCallbackEntry entry = invokeCallbackList.Dequeue();
				CallBackSender(entry);
			}
		}
	}
}
