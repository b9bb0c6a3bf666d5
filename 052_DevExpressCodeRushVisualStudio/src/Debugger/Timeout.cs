/*
 * Debugger wait timeouts: a default of 5000, and Infinite as 0xFFFFFFFF, the largest uint.
 */
namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    enum Timeout : uint
    {
        Default = 5000,
        Infinite = 0xffffffff
    }
}
