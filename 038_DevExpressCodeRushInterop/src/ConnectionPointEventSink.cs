/*
 * Subscribes this object to a COM connection point. The point is fetched from the subclass on the
 * first Start and dropped on Stop, so the next Start fetches it again.
 */
using DevExpress.CodeRush.Interop.OLE;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Interop
{
	public abstract class ConnectionPointEventSink : EventSink
	{
		private IConnectionPoint _ConnectionPoint;

		protected abstract IConnectionPoint GetConnectionPoint();

		protected override bool Start(out uint cookie)
		{
			// The out parameter must be set before the early false return.
			cookie = 0;
			if (_ConnectionPoint == null)
			{
				_ConnectionPoint = GetConnectionPoint();
				if (_ConnectionPoint == null)
					return false;
			}
			int result = _ConnectionPoint.Advise(this, out cookie);
			return HRESULT.Succeeded(result);
		}

		protected override void Stop(uint cookie)
		{
			if (_ConnectionPoint == null)
				return;
			_ConnectionPoint.Unadvise(cookie);
			_ConnectionPoint = null;
		}
	}
}
