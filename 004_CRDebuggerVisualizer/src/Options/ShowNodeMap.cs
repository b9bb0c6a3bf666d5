/*
 * Node map modes 0 to 2; default value is Always.
 */
namespace CR_DebuggerVisualizer.Options
{
    internal enum ShowNodeMap
    {
        Always = 0,
        OnlyForWrappedExpressions,
        Never
    }
}
