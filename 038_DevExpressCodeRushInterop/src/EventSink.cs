/*
 * Wraps the subclass Start and Stop calls with a running flag and the cookie. Both public calls
 * lock the instance, repeated starts or stops do nothing, and exceptions are logged.
 */
using System;
using System.Runtime.CompilerServices;
using DevExpress.CodeRush.Diagnostics.Interop;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Interop
{
	public abstract class EventSink : DisposableObject
	{
		private bool _Running;
		private uint _Cookie;

		protected abstract bool Start(out uint cookie);
		protected abstract void Stop(uint cookie);

		protected override void Dispose(bool disposing)
		{
			if (disposing) Stop();
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Start()
		{
			if (_Running) return;
			try
			{
				// A false result or an exception leaves _Running false, so this cookie is never
				// passed to Stop.
				if (!Start(out _Cookie)) return;
			}
			catch (Exception e)
			{
				Log.SendException(e);
				return;
			}
			_Running = true;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Stop()
		{
			if (!_Running) return;
			try
			{
				Stop(_Cookie);
			}
			catch (Exception e)
			{
				Log.SendException(e);
			}
			_Running = false;
		}

		public bool Running
		{
			get { return _Running; }
		}
	}
}
