/*
 * Only stepping into or out of a scope counts as a change; every other value returns false.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    public static class DebugScopeChangeExt
    {
        public static bool IsChanged(this DebugScopeChange scope)
        {
            return scope == DebugScopeChange.SteppedIntoScope || scope == DebugScopeChange.SteppedOutScope;
        }
    }
}
