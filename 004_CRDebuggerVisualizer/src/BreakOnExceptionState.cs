/*
 * Internal enum of six break-on-exception states; None is the default.
 */
namespace CR_DebuggerVisualizer
{
    enum BreakOnExceptionState
    {
        None,
        Mixed,
        BreakOnAll,
        BreakOnNone,
        BreakOnThrown,
        BreakOnUnhandled
    }
}
