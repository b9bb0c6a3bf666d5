using System.Threading;
using System.Windows.Forms;

namespace DX_ProgressEngine
{
	/// <summary>
	/// A form that WindowBox creates on its own thread: the form it runs a message loop for, and
	/// the synchronization context through which calls from other threads reach it.
	/// </summary>
	public interface IFormContainer
	{
		Form Form { get; }
		SynchronizationContext SynchronizationContext { get; }
	}
}
