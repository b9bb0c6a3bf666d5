/*
 * Carries no data and, unlike the loaded arguments, does not derive from EventArgs.
 */
namespace DevExpress.CodeRush.Core
{
    public class ZenmeRixUnloadingEventArgs
    {
        public ZenmeRixUnloadingEventArgs()
        {
        }
    }
}
