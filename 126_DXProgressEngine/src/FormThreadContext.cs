using System;
using System.Threading;
using System.Windows.Forms;

namespace DX_ProgressEngine
{
	/// <summary>
	/// The synchronization context of a form's own thread: what is posted or sent to it runs on the thread that made the
	/// form, through the form's handle (made here, on that thread). Calls after the form's window is gone are dropped,
	/// as WindowBox drops those after its thread ends.
	/// </summary>
	class FormThreadContext : SynchronizationContext
	{
		readonly Control _Form;

		public FormThreadContext(Control form)
		{
			_Form = form;
			IntPtr handle = form.Handle;
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			if (_Form.IsHandleCreated)
				_Form.BeginInvoke(d, state);
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (_Form.IsHandleCreated)
				_Form.Invoke(d, state);
		}
	}
}
