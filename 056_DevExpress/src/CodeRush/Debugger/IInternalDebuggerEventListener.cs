/*
 * Declares six debugger notification callbacks, for stack frame, statement and thread changes,
 * set-next-statement and session creation and destruction; each takes an
 * InternalDebuggerProperties value and returns an int.
 */
namespace DevExpress.CodeRush.Debugger
{
    public interface IInternalDebuggerEventListener
    {
        int OnCurrentFrameChange(InternalDebuggerProperties properties);
        int OnCurrentStatementChange(InternalDebuggerProperties properties);
        int OnCurrentThreadChange(InternalDebuggerProperties properties);
        int OnSetNextStatement(InternalDebuggerProperties properties);
        int OnSessionCreate(InternalDebuggerProperties properties);
        int OnSessionDestroy(InternalDebuggerProperties properties);
    }
}
