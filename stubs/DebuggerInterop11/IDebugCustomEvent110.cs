// Stand-in for the IDE SDK's custom debug event of version 11.0 (that interop assembly is not served): the debugger's
// events listener only asks whether an event is one.
namespace Microsoft.VisualStudio.Debugger.Interop
{
	public interface IDebugCustomEvent110
	{
	}
}
